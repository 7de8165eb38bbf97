// Stand-in for the services' own device storage: subfolders of the PlayerPrefs folder (-prefs, else ~/.config/<product>).
using System;
using System.IO;

namespace UnityEngine
{
	internal static class ServiceFolder
	{
		internal static string Get(string name)
		{
			string root = PlayerLoop.Option("prefs") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", Application.productName);
			string folder = Path.Combine(root, name);
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
