/*
 * Overlay that shows a stage download on a big theme view and is hidden on Awake.
 * StartDownloadSequence shows it, resets the bar, starts an endless colour pulse on the
 * downloading text and dims fadeLayer to half alpha. SetProgress fills the bar by clipping its
 * sprite vertically, and FinishDownloadSequence hides the group and stops the pulse.
 */
using UnityEngine;

namespace MelriRia
{
    public class UnicornSlotsLobbyStageDownload : MonoBehaviour
    {

        public GameObject _stageDownloadGroup;
        public tk2dSprite _downloadingTextSprite;
        public tk2dClippedSprite _downloadProgressSprite;
        public SpriteRenderer fadeLayer;

        private enum FadeDirection
        {
            FadeIn,
            FadeOut
        }

        private enum ScaleDirection
        {
            ScaleUp,
            ScaleDown
        }

        void Awake()
        {
            SetVisibility(false);
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void Fade(SpriteRenderer target, float duration, float newAlpha, System.Action onCompletion)
        {
            var config = new GoTweenConfig();
            config.setEaseType(GoEaseType.SineIn);
            config.colorProp("color", new Color(target.color.r, target.color.g, target.color.b, newAlpha), false);

            // A null onCompletion is allowed here and is simply skipped.
            var tween = new GoTween(target, duration, config, a =>
                {
                    if (onCompletion != null)
                    {
                        onCompletion();
                    }
                });
            Go.addTween(tween);
        }

        private void RunTextFadeAnimation(FadeDirection direction)
        {
            Color targetColor;
            if (direction == FadeDirection.FadeIn)
            {
                targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                // Fading out goes to mid grey at full alpha, and fading in returns to white.
                targetColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            }
            var config = new GoTweenConfig();
            config.colorProp("color", targetColor, false);
            config.setEaseType(GoEaseType.SineInOut);

            var tween = new GoTween(_downloadingTextSprite, 1.0f, config,
                                    a =>
                                    {
                                        // Toggle the fade direction.
                                        var newDirection = (FadeDirection)(((int)direction + 1) & 1);
                                        RunTextFadeAnimation(newDirection);
                                    });
            Go.addTween(tween);
        }

        void SetVisibility(bool show)
        {
            _stageDownloadGroup.SetActive(show);
        }

        public void StartDownloadSequence()
        {
            SetVisibility(true);
            SetProgress(0);
            // The pulse starts by going grey.
            RunTextFadeAnimation(FadeDirection.FadeOut);

            Fade(fadeLayer, 0.5f, 0.5f, null);
        }

        public void FinishDownloadSequence()
        {
            SetVisibility(false);
            // Ends the otherwise endless pulse; fadeLayer is left as it was.
            Go.killAllTweensWithTarget(_downloadingTextSprite);
        }

        public void SetProgress(float progress)
        {
            // Clamped to the 0 to 1 range, so 1.3 fills the bar and -0.2 empties it; the result
            // becomes the clip rect height.
            float clampedProgress = Mathf.Clamp(progress, 0.0f, 1.0f);
            var rect = _downloadProgressSprite.ClipRect;
            rect.height = clampedProgress;
            _downloadProgressSprite.ClipRect = rect;
        }
    }
}
