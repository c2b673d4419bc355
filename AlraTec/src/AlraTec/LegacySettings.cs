/*
 * Reads the app's preferences from sa.cfg in the local application directory through IniFile. It
 * exposes a working-sound setting that can be changed and saved, plus browser font and color
 * settings that fall back to defaults. Load must run before Current is used, because Current stays
 * null until then. The file is read once, in the constructor, and later changes stay in memory
 * until Save rewrites the whole file.
 */
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace AlraTec {
	internal sealed class LegacySettings {
		IniFile iniFile;

		public static LegacySettings Current { get; private set; }

		public static string FilePath {
			get {
				return Path.Combine(Program.LocalApplicationDirectoryPath, "sa.cfg");
			}
		}

		public static void Load() {
			Current = new LegacySettings();
		}

		public LegacySettings() {
			iniFile = new IniFile();
			// With no file, the settings stay empty and every getter returns its default.
			if (File.Exists(FilePath)) {
				using (var reader = new StreamReader(FilePath)) {
					iniFile.Load(reader);
				}
			}
		}

		public string WorkingSound {
			get {
				return iniFile.GetSetting("prefs", "workingsound");
			}
			set {
				// Assigning null removes the key, so the getter returns null again.
				if (value == null) {
					iniFile.DeleteSetting("prefs", "workingsound");
					return;
				}
				iniFile.AddSetting("prefs", "workingsound", value);
			}
		}

		public string FontFamily {
			get {
				var v = iniFile.GetSetting("browser", "fontfamily");
				if (v == null) {
					v = "Verdana";
				}
				return v;
			}
		}

		public float FontSize {
			get {
				var v = iniFile.GetSetting("browser", "fontsizept");
				if (v == null) {
					v = "18";
				}
				// The default "18" gives 18f; a stored value is parsed on every read.
				return float.Parse(v);
			}
		}

		public string BackgroundColorRaw {
			get {
				var v = iniFile.GetSetting("browser", "backgroundcolor");
				if (v == null) {
					v = "#ffffff";
				}
				return v;
			}
		}

		public Color BackgroundColor {
			get {
				// The raw string is converted on each access, so the default "#ffffff" yields
				// white.
				return (Color) new ColorConverter().ConvertFromString(BackgroundColorRaw);
			}
		}

		public string ForegroundColorRaw {
			get {
				var v = iniFile.GetSetting("browser", "foregroundcolor");
				if (v == null) {
					v = "#000000";
				}
				return v;
			}
		}

		public Color ForegroundColor {
			get {
				return (Color) new ColorConverter().ConvertFromString(ForegroundColorRaw);
			}
		}

		public string UnvisitedLinkColorRaw {
			get {
				var v = iniFile.GetSetting("browser", "unvisitedlinkcolor");
				if (v == null) {
					v = "#0000ff";
				}
				return v;
			}
		}

		public Color UnvisitedLinkColor {
			get {
				return (Color) new ColorConverter().ConvertFromString(UnvisitedLinkColorRaw);
			}
		}

		public string VisitedLinkColorRaw {
			get {
				var v = iniFile.GetSetting("browser", "visitedlinkcolor");
				if (v == null) {
					v = "#000080";
				}
				return v;
			}
		}

		public Color VisitedLinkColor {
			get {
				return (Color) new ColorConverter().ConvertFromString(VisitedLinkColorRaw);
			}
		}

		public void Save() {
			// StreamWriter replaces the existing file rather than appending to it.
			using (var writer = new StreamWriter(FilePath)) {
				iniFile.Save(writer);
			}
		}
	}
}
