// Stand-in for the Heyzap ads SDK's entry points: start-up, the back button and the mediation
// test suite, which is only logged.

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            UnityEngine.Debug.Log("Heyzap stand-in started for publisher " + publisherId);
        }

        /// <summary>No ad is ever on screen waiting for the back button, so it is never handled.</summary>
        public static bool OnBackPressed()
        {
            return false;
        }

        public static void ShowMediationTestSuite()
        {
            UnityEngine.Debug.Log("Heyzap stand-in: mediation test suite shown");
        }
    }
}
