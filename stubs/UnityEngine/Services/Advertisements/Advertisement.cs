// Stand-in for Unity Ads' UnityEngine.Advertisements.Advertisement: every ad is ready and finishes at once.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }
		public static bool isSupported { get { return true; } }

		/// <summary>
		/// testMode is ignored here, unlike Unity Ads, which uses it to serve test ads.
		/// </summary>
		public static void Initialize(string gameId, bool testMode = false)
		{
			isInitialized = true;
			Debug.Log("Advertisement: initialised " + gameId);
		}

		public static bool IsReady()
		{
			return true;
		}

		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Show()
		{
			Show(null, null);
		}

		public static void Show(string placementId)
		{
			Show(placementId, null);
		}

		public static void Show(ShowOptions showOptions)
		{
			Show(null, showOptions);
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Advertisement: shown " + (placementId ?? "default") + ": " + ShowResult.Finished);
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
