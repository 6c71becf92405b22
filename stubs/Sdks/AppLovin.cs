// Stand-in for the AppLovin SDK (interstitials): no ad is ever filled.
using System;

public static class AppLovin
{
    static bool interstitialReady;

    public static bool HasPreloadedInterstitial()
    {
        return interstitialReady;
    }

    // Showing uses up the ready ad and raises the displayed callback at once.
    public static void ShowInterstitial(Action onDisplayed)
    {
        if (!interstitialReady)
            return;
        interstitialReady = false;
        onDisplayed();
    }
}
