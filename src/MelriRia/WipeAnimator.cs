/*
 * Shows the large theme for a machine button by wiping between two render textures: the material's
 * _progress value moves from 0.7 to 0.2 while _tex0 and _tex1 hold the two textures. Each new
 * target gets a newly created theme object, parented under the two texture spots in turn, and at
 * most two such objects are kept. A request that arrives during a wipe completes the running tween
 * and is stored as the next target, which the completion handler then animates to, so only the
 * latest such request is kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MelriRia
{
    [RequireComponent(typeof(Renderer))]
    public class WipeAnimator : MonoBehaviour
    {
        private const string WIPE_BAR_POSITION_SHADER_PROP = "_progress";
        private const string TEXTURE_0_SHADER_PROP = "_tex0";
        private const string TEXTURE_1_SHADER_PROP = "_tex1";
        private const float QUEUE_SPEED_SCALE = 0.2f;
		private const float QUEUED_POSITION = 0.7f;
        private const float DISPLAYED_POSITION = 0.2f;
        private Renderer spriteRenderer;

        public GameObject textureSpot1;
        public RenderTexture themeRenderTexture1;

        public GameObject textureSpot2;
        public RenderTexture themeRenderTexture2;

        private Queue<GameObject> displayQueue = new Queue<GameObject>();

        public AudioClip wipeSound;

        private GoTween goTween = null;

        private float progressVal = 0.0f;
        /// <summary>
        /// Animated by name from the tween config; the setter writes each value to the shader.
        /// </summary>
        public float progressProp 
        { 
            get
            {
                return progressVal;
            }
            set
            {
                progressVal = value;
                spriteRenderer.material.SetFloat(WIPE_BAR_POSITION_SHADER_PROP, progressVal);
            }
        }

        private bool isAnimating = false;

        /// <summary>
        /// The latest target requested during a running wipe; each new request overwrites it.
        /// </summary>
        private UnicornSlotsLobbyMachineButton wipeToNext = null;
        private UnicornSlotsLobbyMachineButton wipeToCurrent = null;

        /// <summary>
        /// Flipped on every animate call, so the new theme's spot and the texture order alternate.
        /// </summary>
        private bool isTextureSpot1Current = false;

        private float lastTimeWipeSoundPlayed = 0.0f;


        // Use this for initialization
        void Start()
        {
            // The progressProp setter needs this, so animate must not run before Start.
            spriteRenderer = renderer;
        }

        public void animate(UnicornSlotsLobbyMachineButton wipeTo, System.Action<UnicornSlotsLobbyMachineButton> onAnimationStart)
        {
            // Asking for the button already shown does nothing, and onAnimationStart is not
            // called.
            if (wipeTo == wipeToCurrent)
            {
                return;
            }

            if (isAnimating)
            {
                goTween.complete();
                wipeToNext = wipeTo;
                return;
            }

            wipeToCurrent = wipeTo;

            var themeImage = wipeToCurrent.createBigThemePrefab();
            displayQueue.Enqueue(themeImage);

            // Keeps the incoming and outgoing themes; a third theme destroys the oldest one.
            if (displayQueue.Count > 2)
            {
                var toDelete = displayQueue.Dequeue();
                Object.Destroy(toDelete);
            }

            // On the first call this becomes true, which puts the theme under textureSpot2 with
            // themeRenderTexture1 as _tex0.
            isTextureSpot1Current = !isTextureSpot1Current;
            if (isTextureSpot1Current)
            {
                themeImage.transform.parent = textureSpot2.transform;
                spriteRenderer.material.SetTexture(TEXTURE_0_SHADER_PROP, themeRenderTexture1);
                spriteRenderer.material.SetTexture(TEXTURE_1_SHADER_PROP, themeRenderTexture2);
            }
            else
            {
                themeImage.transform.parent = textureSpot1.transform;
                spriteRenderer.material.SetTexture(TEXTURE_0_SHADER_PROP, themeRenderTexture2);
                spriteRenderer.material.SetTexture(TEXTURE_1_SHADER_PROP, themeRenderTexture1);
            }

            themeImage.transform.position = Vector3.zero;
            themeImage.transform.localPosition = Vector3.zero;
            
			// Every wipe starts from the queued position.
			progressProp = QUEUED_POSITION;

            // The first theme has nothing to wipe from, so it is set straight to the displayed
            // position.
            if (displayQueue.Count > 1)
            {
                if (wipeSound != null)
                {
                    var timeSinceLastWipeSound = Time.time - lastTimeWipeSoundPlayed;
                    // When wipes come quickly, the sound plays at most once per 0.2 seconds.
                    if (timeSinceLastWipeSound > 0.2f)
                    {
                        lastTimeWipeSoundPlayed = Time.time;
                        SoundManager.sharedManager().playEffect(wipeSound);
                    }
                }

                var config = new GoTweenConfig();
                config.setEaseType(GoEaseType.Linear);
                config.floatProp("progressProp", DISPLAYED_POSITION);
                
                isAnimating = true;
                goTween = new GoTween(this, 0.5f, config, a =>
                    {
                        isAnimating = false;
                        if (wipeToNext != null)
                        {
                            // Replays the stored request with the same callback.
                            animate(wipeToNext, onAnimationStart);
                            wipeToNext = null;
                        }
                    });
                Go.addTween(goTween);
            }
            else
            {
                progressProp = DISPLAYED_POSITION;
            }
            // Called as the wipe starts, not when it ends.
            onAnimationStart(wipeTo);
        }
    }
}
