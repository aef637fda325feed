// Stands in for the rewarded-ad service, which is not rebuilt here: no ad is ready unless a test's own
// call sets adReady, and an ad rewards only when one is ready.
using System;

public class AdsController
{
    public static AdsController Instance = new AdsController();
    public bool adReady;

    public bool IsRewardedAdReady()
    {
        return adReady;
    }

    public void ShowRewardedAd(Action onRewarded)
    {
        if (adReady) onRewarded();
    }
}
