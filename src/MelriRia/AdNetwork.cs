using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriRia
{
    public class AdNetwork : MonoBehaviour {
        protected AdManager.AdNetworkId adNetworkId;
        protected IPlayer player;
        protected string resourceRequestTag = string.Empty;
        protected string lastInterstitialPlacement;
        protected Dictionary<string, InterstitialDisplayStatus> interstitialsStatusDictionary = new Dictionary<string, InterstitialDisplayStatus>();

        // Delegate fields rather than events, because the networks raise them themselves.
        public Action<AdManager.AdNetworkId, string> onInterstitialShow;
        public Action<AdManager.AdNetworkId, string> onInterstitialClosed;
        public Action<AdManager.AdNetworkId, string> onInterstitialLoadFailed;

        public void SetPlayer(IPlayer player) {
            this.player = player;
        }

        public void SetResourceRequestTag(string resourceRequestTag) {
            this.resourceRequestTag = resourceRequestTag;
        }

        // Starts a fresh status for the placement, replacing the one of an earlier call, so the
        // network's callbacks find it right after this base call.
        public virtual void ShowInterstitial(string placement) {
            interstitialsStatusDictionary[placement] = new InterstitialDisplayStatus();
            lastInterstitialPlacement = placement;
        }
    }
}
