/*
 * Declares a callback type whose single argument is an untyped object.
 */
namespace AlraTec
{
	internal delegate void ResponseHandler(object response);
}
