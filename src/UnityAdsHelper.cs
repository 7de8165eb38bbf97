using System;
using UnityEngine.Advertisements;

public class UnityAdsHelper
{
	public static UnityAdsHelper instance = new UnityAdsHelper();

	private const string videoPlacement = "video";
	private const string rewardedVideoPlacement = "rewardedVideo";

	/// <summary>
	/// A rewarded ad cannot be skipped. onFinished runs only when the ad was watched to the end.
	/// </summary>
	public void ShowRewardedAd(Action onFinished, bool rewarded = false)
	{
		var options = new ShowOptions();
		options.resultCallback = result =>
		{
			if (result == ShowResult.Finished && onFinished != null)
				onFinished();
		};
		Advertisement.Show(rewarded ? rewardedVideoPlacement : videoPlacement, options);
	}
}
