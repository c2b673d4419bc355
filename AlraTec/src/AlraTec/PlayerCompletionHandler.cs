/*
 * Declares a callback type that is handed a HighLevelPlayer instance.
 */
using com.quadazo.apptoolkit.shared.content;

namespace AlraTec
{
	internal delegate void PlayerCompletionHandler(HighLevelPlayer player);
}
