// Stand-in for Unity's UnityEngine.Application: settings from the player's options (plain, no engine).
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class Application
	{
		internal static bool quitRequested;

		public static RuntimePlatform platform {
			get {
				string name = PlayerLoop.Option("platform");
				// Without a "platform" option, or with a name that is not a RuntimePlatform, this
				// always reports Android, while Unity reports the platform the player actually
				// runs on.
				return name != null && Enum.TryParse(name, true, out RuntimePlatform p) ? p : RuntimePlatform.Android;
			}
		}

		public static SystemLanguage systemLanguage { get { return Language(Environment.GetEnvironmentVariable("LANG")); } }

		public static string version { get { return PlayerLoop.Option("version") ?? "1.0.0"; } }

		public static string productName { get { return Assembly.GetEntryAssembly()?.GetName().Name ?? "Game"; } }

		public static string persistentDataPath {
			get {
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static bool isPlaying { get { return true; } }

		public static bool isEditor { get { return false; } }

		public static int targetFrameRate { get; set; } = -1;

		public static void Quit()
		{
			// Only sets quitRequested, while Unity's Quit shuts the player down.
			quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			// Only logs the address, while Unity's OpenURL opens it in the system's browser or
			// handler.
			Debug.Log("OpenURL: " + url);
		}

		private static SystemLanguage Language(string lang)
		{
			if (string.IsNullOrEmpty(lang) || lang == "C" || lang.StartsWith("C.") || lang == "POSIX")
				return SystemLanguage.English;
			string code = lang.Split('.', '@')[0];
			string language = code.Split('_', '-')[0].ToLowerInvariant();
			switch (language) {
				case "af": return SystemLanguage.Afrikaans;
				case "ar": return SystemLanguage.Arabic;
				case "eu": return SystemLanguage.Basque;
				case "be": return SystemLanguage.Belarusian;
				case "bg": return SystemLanguage.Bulgarian;
				case "ca": return SystemLanguage.Catalan;
				case "zh": return code.EndsWith("TW") || code.EndsWith("HK") || code.EndsWith("MO") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				case "cs": return SystemLanguage.Czech;
				case "da": return SystemLanguage.Danish;
				case "nl": return SystemLanguage.Dutch;
				case "en": return SystemLanguage.English;
				case "et": return SystemLanguage.Estonian;
				case "fo": return SystemLanguage.Faroese;
				case "fi": return SystemLanguage.Finnish;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "el": return SystemLanguage.Greek;
				case "he": return SystemLanguage.Hebrew;
				case "hu": return SystemLanguage.Hungarian;
				case "is": return SystemLanguage.Icelandic;
				case "id": return SystemLanguage.Indonesian;
				case "it": return SystemLanguage.Italian;
				case "ja": return SystemLanguage.Japanese;
				case "ko": return SystemLanguage.Korean;
				case "lv": return SystemLanguage.Latvian;
				case "lt": return SystemLanguage.Lithuanian;
				case "nb":
				case "nn":
				case "no": return SystemLanguage.Norwegian;
				case "pl": return SystemLanguage.Polish;
				case "pt": return SystemLanguage.Portuguese;
				case "ro": return SystemLanguage.Romanian;
				case "ru": return SystemLanguage.Russian;
				case "sh":
				case "sr":
				case "hr": return SystemLanguage.SerboCroatian;
				case "sk": return SystemLanguage.Slovak;
				case "sl": return SystemLanguage.Slovenian;
				case "es": return SystemLanguage.Spanish;
				case "sv": return SystemLanguage.Swedish;
				case "th": return SystemLanguage.Thai;
				case "tr": return SystemLanguage.Turkish;
				case "uk": return SystemLanguage.Ukrainian;
				case "vi": return SystemLanguage.Vietnamese;
				default: return SystemLanguage.Unknown;
			}
		}
	}
}
