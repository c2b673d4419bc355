/*
 * Declares a callback type that is also handed a HighLevelPlayer instance.
 */
using com.quadazo.apptoolkit.shared.content;

namespace AlraTec
{
	internal delegate void PlayerStateChangeHandler(HighLevelPlayer player);
}
