// Stand-in for the PlayFab client SDK's settings: only the title id that IAPManager sets.

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
