using System.Collections.Generic;

namespace MelriRia
{
    public class VideoAdPlacements {
        // Seconds AdManager waits on each of a placement's networks before it asks the next.
        public static Dictionary<string, float> livingTimePerNetwork = new Dictionary<string, float>()
        {
            { "Level Up", 3f },
            { "NoMoreCoins", 3f },
            { "Application UnPause", 3f },
            { "pressed back with score '0'", 3f },
        };
    }
}
