using System;
using UnityEngine;

namespace MelriRia
{
    // The sliding ad icon (the "IconSlider" prefab). It is laid out at its shown place; it slides
    // in from hiddenOffset away from there and back out, and then goes, since each ad gets a new
    // slider.
    public class AdSlider : MonoBehaviour {
        public Vector3 hiddenOffset = new Vector3(-4f, 0f, 0f);

        private Vector3 shownPosition;
        private AdData adData;
        private Action onClick;

        void Awake() {
            GetComponentInChildren<tk2dUIItem>().OnClick += OnPress;
        }

        public void loadAd(Texture2D texture, AdData adData, Action onClick) {
            GetComponentInChildren<Renderer>().material.SetTexture("_MainTex", texture);
            this.adData = adData;
            this.onClick = onClick;
        }

        public void ShowSlider(float duration) {
            shownPosition = transform.position;
            transform.position = shownPosition + hiddenOffset;
            slideTo(shownPosition, duration, null);
        }

        public void hideSlider(float duration) {
            slideTo(shownPosition + hiddenOffset, duration, delegate(AbstractGoTween tween) {
                Destroy(gameObject);
            });
        }

        void slideTo(Vector3 position, float duration, Action<AbstractGoTween> onComplete) {
            Go.killAllTweensWithTarget(transform);
            GoTweenConfig config = new GoTweenConfig()
                .addTweenProperty(new PositionTweenProperty(position, false, false))
                .setEaseType(GoEaseType.SineInOut);
            Go.addTween(new GoTween(transform, duration, config, onComplete));
        }

        void OnPress() {
            Application.OpenURL(adData.AdURL);
            if (onClick != null) {
                onClick();
            }
        }
    }
}
