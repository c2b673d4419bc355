/*
 * Wraps .NET delegates so they can be passed where the toolkit expects its listener and callback
 * interfaces. Each adapter stores one delegate and forwards its single callback argument to it
 * unchanged.
 */
using System.Windows.Forms;
using AxSHDocVw;
using com.quadazo.apptoolkit.shared.chat;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.mail;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.webapi;

namespace AlraTec {
	/// <summary>
	/// Lets a lambda serve as the success listener for ContentLoader.loadContent.
	/// </summary>
	internal sealed class ResponseHandlerAdapter : Response.Listener {
		ResponseHandler handler;

		public ResponseHandlerAdapter(ResponseHandler handler) {
			this.handler = handler;
		}

		public void onResponse(object response) {
			handler.Invoke(response);
		}
	}

	/// <summary>
	/// Lets a lambda serve as the error listener.
	/// </summary>
	internal sealed class ErrorResponseHandlerAdapter : Response.ErrorListener {
		ErrorResponseHandler handler;

		public ErrorResponseHandlerAdapter(ErrorResponseHandler handler) {
			this.handler = handler;
		}

		public void onErrorResponse(HttpClientError response) {
			handler.Invoke(response);
		}
	}

	/// <summary>
	/// Passes the new-mail flag straight through.
	/// </summary>
	internal sealed class MailCheckResultHandlerAdapter : MailChecker.Callback {
		MailCheckResultHandler handler;

		public MailCheckResultHandlerAdapter(MailCheckResultHandler handler) {
			this.handler = handler;
		}

		public void onMailCheckResult(bool hasNewMail) {
			handler.Invoke(hasNewMail);
		}
	}

	/// <summary>
	/// Passes the finished checker itself to the delegate.
	/// </summary>
	internal sealed class MailCheckCompletionHandlerAdapter : MailChecker.OnCompletionListener {
		MailCheckCompletionHandler handler;

		public MailCheckCompletionHandlerAdapter(MailCheckCompletionHandler handler) {
			this.handler = handler;
		}

		public void onCompletion(MailChecker checker) {
			handler.Invoke(checker);
		}
	}
}
