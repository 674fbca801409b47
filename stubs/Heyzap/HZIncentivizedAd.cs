// Stand-in for Heyzap's rewarded video: an ad is available once fetched, until shown, and the
// next is fetched after each show. Show reports to the display listener at once: "show", the
// result, then "hide".

namespace Heyzap
{
    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private const string defaultTag = "default";

        /// <summary>Stand-in hook: when true, Fetch loads no ad ("fetch_failed").</summary>
        public static bool StandInNoFill;

        /// <summary>Stand-in hook: when true, the viewer skips, and Show reports "incentivized_result_incomplete".</summary>
        public static bool StandInViewerSkips;

        private static AdDisplayListener listener;
        private static bool loaded;

        /// <summary>Stand-in hook: no ad loaded, no listener, both flags off.</summary>
        public static void StandInReset()
        {
            StandInNoFill = false;
            StandInViewerSkips = false;
            listener = null;
            loaded = false;
        }

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            if (StandInNoFill)
            {
                Report("fetch_failed");
                return;
            }

            loaded = true;
            Report("available");
        }

        public static bool IsAvailable()
        {
            return loaded && !StandInNoFill;
        }

        public static void Show()
        {
            if (!loaded)
            {
                Report("failed");
                return;
            }

            loaded = false;
            Report("show");
            Report(StandInViewerSkips ? "incentivized_result_incomplete" : "incentivized_result_complete");
            Report("hide");
            // The SDK fetches the next ad by itself after one is shown (automatic fetching).
            Fetch();
        }

        private static void Report(string state)
        {
            if (listener != null)
                listener(state, defaultTag);
        }
    }
}
