using System.IO;

namespace AlraTec.Properties {
	/// <summary>
	/// The sounds the program plays: WAV files embedded in the assembly, a fresh stream on each use.
	/// </summary>
	internal static class Resources {
		static Stream Sound(string name) {
			return typeof(Resources).Assembly.GetManifestResourceStream(name + ".wav");
		}

		internal static Stream chat_welcome { get { return Sound("chat_welcome"); } }
		internal static Stream chat_start_talking { get { return Sound("chat_start_talking"); } }
		internal static Stream chat_stop_talking { get { return Sound("chat_stop_talking"); } }
		internal static Stream click { get { return Sound("click"); } }
		internal static Stream working { get { return Sound("working"); } }
		internal static Stream email { get { return Sound("email"); } }
	}
}
