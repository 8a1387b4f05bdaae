/*
 * Loads translated UI text from the bundled "Localization" CSV, where the header row names the
 * languages and the first column holds the keys. Load clears the table, picks the column whose
 * header matches the requested language, and maps each key to that row's cell. String and Format
 * look up only keys that start with "#"; any other text is returned unchanged. Children rewrites
 * every Text component under a GameObject through String. The static constructor loads "en" the
 * first time any member is used.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;

namespace NorvaDex
{
	public static class Translate {

		static Dictionary<string, string> translations = new Dictionary<string, string>();
		/// <summary>
		/// Splits only on commas that have an even number of quote marks after them, which means
		/// commas outside quoted fields. For example, `#A,"x, y"` splits into `#A` and `"x, y"`;
		/// the surrounding quotes are trimmed when the entry is stored.
		/// </summary>
		static Regex CSVParser = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");

		static Translate()
		{
			Load("en");
		}

		public static void Load(string language)
		{
			
			// The table is cleared before the resource and language checks. If the asset is
			// missing or the language is unknown, the table stays empty, and every key is then
			// passed through untranslated.
			translations.Clear ();
			
			TextAsset csv = Resources.Load<TextAsset> ("Localization");
			if(csv == null) return;
			
			using (StringReader reader = new StringReader(csv.text))
			{
				string line = reader.ReadLine();
				string[] localizationNames = SplitCsvLine(line);

				int languageColumn = 0;
				for(int i=0; i<localizationNames.Length; i++)
				{
					if(localizationNames[i] == language) 
					{
						languageColumn = i;
						break;
					}
				}
				// Column 0 holds the keys, so 0 also serves as "language not found". A language
				// named in the first header cell is treated the same way.
				if(languageColumn == 0) return;

				while((line = reader.ReadLine()) != null)
				{
					string[] entries = SplitCsvLine(line);
					if(entries.Length <= languageColumn) continue;
					// A later row with the same key overwrites an earlier one. The two characters
					// backslash and n become a real newline. Rows with fewer than
					// languageColumn + 1 fields are skipped.
					translations[entries[0]] = entries[languageColumn].Replace("\\n", "\n").Trim(new char[] {'"'});

				}
			}
			
		}
		

		public static string String(this string key) 
		{

			// Plain text without a leading "#" passes through unchanged, so running Children again
			// leaves already-translated labels alone. The exception is a translation that itself
			// starts with "#" and matches a key.
			if(key != null && key.StartsWith("#") && translations.ContainsKey (key))
			{
				return translations[key];
			}

			return key == null ? string.Empty : key;
		}

		public static string Format(string key, params object[] args)
		{
			if(key != null && key.StartsWith("#") && translations.ContainsKey(key))
			{
				return string.Format(translations[key], args);
			}
			// An untranslated key comes back as-is, and args are ignored.
			return key == null ? string.Empty : key;
		}

		public static void Children(GameObject screen)
		{
			
			// Passing true includes inactive children, so hidden panels are translated too.
			UnityEngine.UI.Text[] texts = screen.GetComponentsInChildren<UnityEngine.UI.Text>(true);
			foreach (UnityEngine.UI.Text t in texts) 
			{
				t.text = Translate.String(t.text);
			}
		}

		static string[] SplitCsvLine(string line)
		{
			return CSVParser.Split(line);
		}

		public static List<string> GetKeysStartingWith(string beginningWith)
		{
			return translations.Where(p => p.Key.StartsWith(beginningWith)).Select(p => p.Key).ToList();
		}

		public static List<string> GetValuesForKeysStartingWith(string beginningWith)
		{
			return translations.Where(p => p.Key.StartsWith(beginningWith)).Select(p => p.Value).ToList();
		}
	}
}
