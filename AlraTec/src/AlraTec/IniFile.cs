using System.IO;
using System.Collections.Generic;

// Rudimentary .ini file support.
namespace AlraTec {
	/// Encapsulates, both opinionatedly and simplistically, app settings in an INI file.
	public sealed class IniFile {
		/// <summary>
		/// Sections and keys are stored lower-cased, so every lookup is case-insensitive.
		/// </summary>
		Dictionary<SectionPair, string> keyPairs = new Dictionary<SectionPair, string>();

		/// Loads a .ini file from an opened TextReader (e.g. a StreamReader).
		public void Load(TextReader tr) {
			string currentSection = null;
			string line = tr.ReadLine();
			while (line != null) {
				line = line.Trim();
				// Skip empty lines
				if (line == "") {
					line = tr.ReadLine();
					continue;
				}

				// line is either a section title that starts with '[' and ends with ']'
				// or a key/value pair that stores as Key=Value
				if (line.StartsWith("[") && line.EndsWith("]")) {
					// Section names are lower-cased and not trimmed, so "[ prefs ]" gives the
					// section " prefs ".
					currentSection = line.Substring(1, line.Length - 2).ToLower();
				} else {
					// Splitting at the first '=' only keeps any later '=' in the value, so "a=b=c"
					// gives key "a" and value "b=c".
					var values = line.Split(new char[] { '=' }, 2);
					if (values.Length != 2) {
						// Invalid ini file
						throw new System.Exception("malformed INI file");
					}
					if (currentSection == null) {
						// Invalid ini file
						throw new System.Exception("setting outside of section");
					}
					SectionPair key;
					key.Section = currentSection;
					key.Key = values[0].ToLower().Trim();
					var value = values[1].Trim();
					// Add throws on a duplicate section and key, so a file that repeats a setting
					// fails to load.
					keyPairs.Add(key, value);
				}

				line = tr.ReadLine();
			}
		}

		public string GetSetting(string sectionName, string settingName) {
			SectionPair sectionPair;
			sectionPair.Section = sectionName.ToLower();
			sectionPair.Key = settingName.ToLower();
			if (!keyPairs.ContainsKey(sectionPair)) {
				return null;
			}
			return keyPairs[sectionPair];
		}

		public void AddSetting(string sectionName, string settingName, string settingValue) {
			SectionPair sectionPair;
			sectionPair.Section = sectionName.ToLower();
			sectionPair.Key = settingName.ToLower();
			// Removing first makes AddSetting overwrite any existing value instead of throwing.
			if (keyPairs.ContainsKey(sectionPair)) {
				keyPairs.Remove(sectionPair);
			}
			keyPairs.Add(sectionPair, settingValue);
		}

		public void DeleteSetting(string sectionName, string settingName) {
			SectionPair sectionPair;
			sectionPair.Section = sectionName.ToLower();
			sectionPair.Key = settingName.ToLower();
			if (keyPairs.ContainsKey(sectionPair)) {
				keyPairs.Remove(sectionPair);
			}
		}

		/// Saves a .ini file to an opened TextWriter (e.g. a StreamWriter).
		public void Save(TextWriter tw) {
			// write all the settings, grouped by sections
			var sections = new HashSet<string>();
			foreach (var sectionPair in keyPairs.Keys) {
				if (!sections.Contains(sectionPair.Section)) {
					sections.Add(sectionPair.Section);
				}
			}
			foreach (var section in sections) {
				tw.Write(string.Format("[{0}]\n", section));
				foreach (var key in keyPairs.Keys) {
					if (key.Section != section) {
						continue;
					}
					var value = keyPairs[key];
					// Lines end in "\n" only, and sections come in no fixed order.
					tw.Write("{0}={1}\n", key.Key, value);
				}
			}
		}

		/// A two-part compound key (section and name) to ensure we don't just look at the name.
		struct SectionPair {
			public string Section;
			public string Key;
		}
	}
}
