// Replaces the store asset "Bad Word Filter" (crosstales): Crosstales.BWF.BWFManager, checking text against Plugins/Crosstales/BadWords.txt.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Crosstales.BWF.Model;
using UnityEngine;

namespace Crosstales.BWF
{
	public class BWFManager : MonoBehaviour
	{
		private static Regex badWords;

		/// <summary>
		/// Checks bad words only; the Crosstales manager also checks domains, capitalization and
		/// punctuation under ManagerMask.All.
		/// </summary>
		public static bool Contains(string text, ManagerMask mask = ManagerMask.All)
		{
			if (string.IsNullOrEmpty(text) || (mask & (ManagerMask.All | ManagerMask.BadWord)) == 0)
				return false;
			return BadWords().IsMatch(text);
		}

		private static Regex BadWords()
		{
			if (badWords == null)
			{
				var words = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Plugins", "Crosstales", "BadWords.txt"))
					.Select(line => line.Trim())
					.Where(line => line.Length > 0 && !line.StartsWith("#"))
					.Select(Regex.Escape);
				badWords = new Regex("(?<![a-z])(" + string.Join("|", words) + ")(?![a-z])", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			}
			return badWords;
		}
	}
}
