using System.Collections.Generic;

namespace MelriRia
{
    public class VideoAdPlacements {
        // Seconds AdManager waits, in all, on a placement's first networks before it calls the rest at once.
        public static Dictionary<string, float> livingTimePerNetwork = new Dictionary<string, float>()
        {
            { "Level Up", 3f },
            { "NoMoreCoins", 3f },
            { "Application UnPause", 3f },
            { "pressed back with score '0'", 3f },
        };
    }
}
