/*
 * Stand-in for the ad service, which is not rebuilt here: an ad is always ready, and Show prints
 * that it was shown and then calls onRewarded.
 */
using System;

public static class AdManager
{
    public static bool CanShow()
    {
        return true;
    }

    public static void Show(Action onRewarded)
    {
        Console.WriteLine("[ad] shown");
        onRewarded();
    }
}
