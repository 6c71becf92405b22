using System.Collections.Generic;

namespace MelriRia
{
    public class VideoAdPlacements {
        // Seconds AdManager gives the networks of each placement before it asks the next ones.
        public static Dictionary<string, float> livingTimePerNetwork = new Dictionary<string, float>()
        {
            { "Level Up", 3f },
            { "NoMoreCoins", 3f },
            { "Application UnPause", 3f },
            { "pressed back with score '0'", 3f },
        };
    }
}
