// Stand-in for the rewarded-video ad network: a video "plays" at once, credits 1, then closes.
using System;
using System.Collections.Generic;

public static class RewardedVideo
{
    static bool started;

    public static event Action<Dictionary<string, object>> onRVInitSuccess;
    public static event Action<string> onRVInitFail;
    public static event Action<string> onRVShowFailEvent;
    public static event Action onRVNoMoreOffers;
    public static event Action<int> onRVAdCredited;
    public static event Action onRVAdDidClose;

    public static void Start()
    {
        started = true;
        onRVInitSuccess?.Invoke(new Dictionary<string, object>());
    }

    public static void ShowVideo()
    {
        if (!started)
        {
            onRVShowFailEvent?.Invoke("not started");
            return;
        }
        onRVAdCredited?.Invoke(1);
        onRVAdDidClose?.Invoke();
    }
}
