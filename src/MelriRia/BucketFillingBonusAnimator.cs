/*
 * Animates the stages of a bucket-filling bonus for the item-selection bonus on the same
 * GameObject. It can show a start-up instruction panel that waits for a dismiss click. For each
 * pick, it turns the item into its bucket's sprite and flies it into that bucket. At game over it
 * bounces the winning bucket while a win panel grows and counts up to the result score. Bucket
 * choice comes from each result's EntryValue, read as an index into buckets and spriteNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelriRia.Bonuses;

namespace MelriRia {
	public class BucketFillingBonusAnimator : MonoBehaviour, IItemSelectionAnimationComponent {
		/// <summary>
		/// buckets and spriteNames are indexed by the same bucket number, so they must stay in the
		/// same order and length.
		/// </summary>
		public List<ItemSelectionBucket> buckets;
		public List<String> spriteNames;
		public GameObject instructions;
		public GameObject scoreTextObject;
		ITextComponent scoreText;
		int _displayedScoreProp = 0;
		
		public int displayedScoreProp {
			set {
				_displayedScoreProp = value;
				scoreText.text = Tools.getNumericFormatString(value);
			}
			
			get {
				return _displayedScoreProp;
			}
		}
		
		public float INSTRUCTIONS_SCALE_DURATION;
		public float ITEM_SCALE_TWEEN_DURATION;
		public float ITEM_SHOOTING_DURATION;
		public float MAX_SCALE_FOR_WIN_UI;
		public float SCORE_RAISING_DURATION;
		public float DELAY_BEFORE_WIN_ANIMATION;
		public float DELAY_AFTER_WIN_ANIMATION;
		
		public void init() {
			scoreText = (ITextComponent)scoreTextObject.GetComponent(typeof(ITextComponent));
			List<ItemSelectionBonusItem> items = GetComponentsInChildren<ItemSelectionBonusItem>(true).ToList();
			
			foreach (ItemSelectionBonusItem item in items) {
				item.gameObject.SetActive(true);
			}
		}
		
		public void PlayGameStartAnimation(Action onComplete) {
			if (GetComponent<AbstractPresetScoreBonus>().ShouldShowInstructions) {
				instructions.SetActive(true);
				// The first tk2dUIItem under the instructions is used as the dismiss button, so at
				// least one must exist.
				tk2dUIItem button = instructions.GetComponentsInChildren<tk2dUIItem>()[0];
				
				Action onDismiss = null;
				// onDismiss is first declared as null so the delegate can name itself and
				// unsubscribe, which makes the dismiss fire only once.
				onDismiss = delegate {
					button.OnClick -= onDismiss;
					GoTween scaleTween = instructions.transform.scaleTo(INSTRUCTIONS_SCALE_DURATION, new Vector3(0, 0, 1));
					
					scaleTween.setOnCompleteHandler(delegate {
						if (onComplete != null)
							onComplete();
					});
					
					Go.addTween(scaleTween);
				};
				button.OnClick += onDismiss;
			} else {
				instructions.SetActive(false);
				
				if (onComplete != null)
					onComplete();
			}
		}
		
		public void animateAction(BonusResultEntry result, ItemSelectionBonusItem item, Action onComplete) {
			GoTweenChain chain = new GoTweenChain();
			
			int bucketIndex = (int)result.EntryValue;
			
			GoTween firstHideTween = item.transform.scaleTo(ITEM_SCALE_TWEEN_DURATION, new Vector3(0, 0, 1));
			
			firstHideTween.setOnCompleteHandler(delegate {
				// The sprite is swapped while the item is scaled to zero, so the change isn't
				// seen.
				item.sprite.SetSprite(spriteNames[bucketIndex]);
			});
			
			chain.append(firstHideTween);
			
			chain.append(item.transform.scaleTo(ITEM_SCALE_TWEEN_DURATION, new Vector3(1, 1, 1)));
			
			// Moving and shrinking are added to the flow at time 0 so they play together. ExpoIn
			// makes the item shrink mostly near the end of its flight.
			GoTweenFlow moveFlow = new GoTweenFlow();
			moveFlow.insert(0, item.transform.positionTo(ITEM_SHOOTING_DURATION, buckets[bucketIndex].transform.position + new Vector3(0, 0, -0.5f)));
			GoTween scaleTweenDown = item.transform.scaleTo(ITEM_SHOOTING_DURATION, new Vector3(0, 0, 1));
			
			scaleTweenDown.easeType = GoEaseType.ExpoIn;
			
			moveFlow.insert(0, scaleTweenDown);
			
			chain.append(moveFlow);
			
			chain.setOnCompleteHandler(delegate {
				// The item is hidden and the bucket updated only after the whole chain ends.
				item.gameObject.SetActive(false);
				buckets[bucketIndex].addItemToBucket();
				
				if (onComplete != null)
					onComplete();
			});
			
			chain.play();
		}
		
		public void playGameOverAnimation(Action onComplete) {
			GameObject winUI = scoreTextObject.transform.parent.gameObject;
			
			winUI.transform.localScale = new Vector3(0, 0, 1);
			
			winUI.SetActive(true);
			
			ItemSelectionBonus bonus = GetComponent<ItemSelectionBonus>();
			
			// With -1 iterations this bounce repeats until it is destroyed in the completion
			// handler below.
			GoTweenChain bounceLoopChain = new GoTweenChain(new GoTweenCollectionConfig().setIterations(-1));
			
			// The last result entry decides which bucket is the winner.
			int winningBucketIndex = (int)bonus.resultsAsList[bonus.resultsAsList.Count - 1].EntryValue;
			
			bounceLoopChain.append(buckets[winningBucketIndex].transform.scaleTo(0.5f, 1.25f));
			bounceLoopChain.append(buckets[winningBucketIndex].transform.scaleTo(0.5f, 1.0f));
			
			bounceLoopChain.play();
			
			int score = GetComponent<ItemSelectionBonus>().resultScore;
			
			GoTweenFlow flow = new GoTweenFlow();
			
			// The panel grows while the score counts up. It then settles back to scale 1 before
			// the closing delay.
			flow.insert(0, winUI.transform.scaleTo(0.7f, MAX_SCALE_FOR_WIN_UI));
			
			GoTweenConfig config = new GoTweenConfig().setEaseType(GoEaseType.ExpoOut).
			addTweenProperty(new IntTweenProperty("displayedScoreProp", score));
			
			GoTween scoreTween = new GoTween(this, SCORE_RAISING_DURATION, config, delegate {
				
			});
			
			flow.insert(0, scoreTween);
			
			GoTweenChain flowContainerChain = new GoTweenChain();
			GoTweenChain onFlowDoneChain = flowContainerChain.appendDelay(DELAY_BEFORE_WIN_ANIMATION);
			flowContainerChain.append(flow);
			flowContainerChain.append(winUI.transform.scaleTo(0.4f, new Vector3(1, 1, 1)));
			flowContainerChain.appendDelay(DELAY_AFTER_WIN_ANIMATION);
			
			flowContainerChain.setOnCompleteHandler (delegate {
				onFlowDoneChain.destroy();
				bounceLoopChain.destroy();
				
				if (onComplete != null)
					onComplete();
			});
			
			flowContainerChain.play();
		}
	}
}
