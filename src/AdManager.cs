using ChartboostSDK;

namespace SolleLor {
/// <summary>
/// Rewarded videos at Chartboost's default location. A completed video is credited once through
/// the server, whatever window is open.
/// </summary>
public static class AdManager {

	/// <summary>
	/// Subscribed once for the whole run, so each completed video is credited exactly once.
	/// </summary>
	static AdManager()
	{
		Chartboost.didCompleteRewardedVideo += OnRewardedVideoComplete;
	}

	public static bool HasRewardedVideoToShow()
	{
		return Chartboost.hasRewardedVideo(CBLocation.Default);
	}

	public static void CacheRewardedVideo()
	{
		Chartboost.cacheRewardedVideo(CBLocation.Default);
	}

	public static void ShowRewardedVideo()
	{
		Chartboost.showRewardedVideo(CBLocation.Default);
	}

	private static void OnRewardedVideoComplete(CBLocation location, int reward)
	{
		ServerManager.Instance.CompleteRewardedVideo(reward);
	}
}

} // namespace SolleLor
