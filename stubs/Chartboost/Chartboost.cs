// Stand-in for the Chartboost SDK (ChartboostSDK): rewarded videos only. Not the real library:
// no network, no ads shown. A cached video is ready 30 frames after cacheRewardedVideo;
// showing it completes at once with a reward of 1000. The enums stay in src/ChartboostSDK.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        private readonly string _name;

        private CBLocation(string name)
        {
            _name = name;
        }

        public static readonly CBLocation Default = new CBLocation("Default");

        public override string ToString()
        {
            return _name;
        }
    }

    public static class Chartboost
    {
        /// <summary>Frames between a cache request and the video being ready.</summary>
        internal const int CacheFrames = 30;

        /// <summary>The reward a completed rewarded video carries.</summary>
        internal const int Reward = 1000;

        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        private static readonly Dictionary<CBLocation, int> _caching = new Dictionary<CBLocation, int>();
        private static readonly HashSet<CBLocation> _ready = new HashSet<CBLocation>();

        /// <summary>Requests a video; it is ready a moment later, then didCacheRewardedVideo is
        /// raised. Does nothing while one is ready or already being cached.</summary>
        public static void cacheRewardedVideo(CBLocation location)
        {
            if (location == null || _ready.Contains(location) || _caching.ContainsKey(location))
                return;
            _caching[location] = CacheFrames;
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return location != null && _ready.Contains(location);
        }

        /// <summary>Uses up the ready video and raises didCompleteRewardedVideo; with none ready,
        /// does nothing.</summary>
        public static void showRewardedVideo(CBLocation location)
        {
            if (location == null || !_ready.Remove(location))
                return;
            Action<CBLocation, int> handler = didCompleteRewardedVideo;
            if (handler != null)
                handler(location, Reward);
        }

        /// <summary>Counts down cache requests (engine stand-in, once a frame).</summary>
        internal static void Tick()
        {
            if (_caching.Count == 0)
                return;
            List<CBLocation> cached = new List<CBLocation>();
            foreach (CBLocation location in new List<CBLocation>(_caching.Keys))
            {
                int left = _caching[location] - 1;
                if (left > 0)
                {
                    _caching[location] = left;
                }
                else
                {
                    _caching.Remove(location);
                    _ready.Add(location);
                    cached.Add(location);
                }
            }
            foreach (CBLocation location in cached)
            {
                Action<CBLocation> handler = didCacheRewardedVideo;
                if (handler != null)
                    handler(location);
            }
        }

        /// <summary>Forgets cached videos and requests (engine stand-in, on Engine.Reset).</summary>
        internal static void Clear()
        {
            _caching.Clear();
            _ready.Clear();
        }
    }
}
