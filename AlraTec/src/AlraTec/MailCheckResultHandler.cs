/*
 * Declares a callback type that receives one boolean, named hasNewMail here.
 */
namespace AlraTec
{
	internal delegate void MailCheckResultHandler(bool hasNewMail);
}
