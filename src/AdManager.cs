using ChartboostSDK;

namespace SolleLor {
/// <summary>
/// Rewarded videos at Chartboost's default location. A completed video is credited once through
/// the server, whatever window is open.
/// </summary>
public static class AdManager {

	public static bool HasRewardedVideoToShow()
	{
		Subscribe();
		return Chartboost.hasRewardedVideo(CBLocation.Default);
	}

	public static void CacheRewardedVideo()
	{
		Subscribe();
		Chartboost.cacheRewardedVideo(CBLocation.Default);
	}

	public static void ShowRewardedVideo()
	{
		Subscribe();
		Chartboost.showRewardedVideo(CBLocation.Default);
	}

	/// <summary>
	/// Removing before adding keeps exactly one subscription however often this runs, and
	/// restores it if the SDK's listeners were cleared.
	/// </summary>
	private static void Subscribe()
	{
		Chartboost.didCompleteRewardedVideo -= OnRewardedVideoComplete;
		Chartboost.didCompleteRewardedVideo += OnRewardedVideoComplete;
	}

	private static void OnRewardedVideoComplete(CBLocation location, int reward)
	{
		if (ServerManager.Instance != null)
		{
			ServerManager.Instance.CompleteRewardedVideo(reward);
		}
	}
}

} // namespace SolleLor
