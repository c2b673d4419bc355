/*
 * Declares a callback type that is handed the MailChecker that finished.
 */
using com.quadazo.apptoolkit.shared.mail;

namespace AlraTec
{
	internal delegate void MailCheckCompletionHandler(MailChecker checker);
}
