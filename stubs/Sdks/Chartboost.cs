// Stand-in for the Chartboost SDK (ChartboostSDK): the "more apps" page, never filled.
namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();

        private CBLocation()
        {
        }
    }

    public class Chartboost
    {
        private static bool fill;
        private static bool cached;

        public static bool hasMoreApps(CBLocation location)
        {
            return cached;
        }

        public static void cacheMoreApps(CBLocation location)
        {
            cached = fill;
        }

        // No screen here: a shown page is seen and dismissed at once.
        public static void showMoreApps(CBLocation location)
        {
            if (!cached)
                return;
            cached = false;
        }

        public static bool isImpressionVisible()
        {
            return false;
        }

        public static void ResetForTest()
        {
            fill = false;
            cached = false;
        }
    }
}
