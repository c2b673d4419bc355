/*
 * Declares a callback type that receives an HttpClientError describing a failed request.
 */
using com.quadazo.apptoolkit.shared.http.client;

namespace AlraTec
{
	internal delegate void ErrorResponseHandler(HttpClientError response);
}
