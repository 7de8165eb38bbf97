// Stand-in for the platform's cloud save (saved games): each named save is a file in a local folder.
using System;
using System.IO;

namespace UnityEngine.SocialPlatforms
{
	public static class CloudSave
	{
		public static void Save(string name, string json)
		{
			File.WriteAllText(FileOf(name), json);
			Debug.Log("CloudSave: saved " + name);
		}

		public static void Load(string name, Action<string> callback)
		{
			string path = FileOf(name);
			callback(File.Exists(path) ? File.ReadAllText(path) : string.Empty);
		}

		private static string FileOf(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return Path.Combine(ServiceFolder.Get("CloudSave"), name + ".json");
		}
	}
}
