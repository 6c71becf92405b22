/*
 * Plays a door transition around a stage switch. LoadStage closes two doors, then asks
 * AppEnvironment to replace the stage asynchronously. When that finishes, EndLoading waits for two
 * end-of-frame points, reopens the doors to the positions captured in Start, and destroys this
 * loader. The _loading flag makes EndLoading ignore calls during the close animation and stops a
 * second open sequence.
 */
using UnityEngine;
using System.Collections;

namespace MelriRia
{
	public class TurboSlotsStageLoader : MonoBehaviour, IStageLoader {
		
		public AudioClip openSound;
		public AudioClip closeSound;
		
		private bool _loading;
		
		public GameObject RightDoor;
		private Vector3 RightDoorOriginalPosition;
		
		public GameObject LeftDoor;
		private Vector3 LeftDoorOriginalPosition;
		
		
		public void LoadStage(string stageName, StageOpenTriggerType openTriggerType)
		{
			_loading = true;
			AnimateClose(() =>
			             {
				_loading = false;
				AppEnvironment.instance.ReplaceStageAsync(stageName, openTriggerType, () =>
				                                          {
					EndLoading();
				});
			});
		}
		
		public void EndLoading()
		{
			// While _loading is true, whether closing or already opening, the call is ignored.
			if (!_loading)
			{
				_loading = true;
				StartCoroutine(EndLoadingRoutine());
			}
		}
		
		IEnumerator EndLoadingRoutine()
		{
			// Waits for the end of two frames before the doors start to open.
			for (int i = 0; i < 2; i++)
				yield return new WaitForEndOfFrame();
			AnimateOpen(() =>
			            {
				_loading = false;
				Destroy(gameObject);
			});
		}
		
		void Start()
		{
			// AnimateOpen returns the doors to these positions, so they must be captured while the
			// doors are open.
			RightDoorOriginalPosition = RightDoor.transform.localPosition;
			LeftDoorOriginalPosition = LeftDoor.transform.localPosition;
		}
		
		
		void AnimateOpen(System.Action onComplete)
		{
			SoundManager.sharedManager().playEffectAndDestroy(openSound);
			
			GoTweenFlow tweenFlow = new GoTweenFlow();
			GoTween rdt = RightDoor.transform.localPositionTo(0.5f, RightDoorOriginalPosition, false);
			rdt.easeType = GoEaseType.SineIn;
			
			GoTween ldt = LeftDoor.transform.localPositionTo(0.5f, LeftDoorOriginalPosition, false);
			ldt.easeType = GoEaseType.SineIn;
			
			// Both tweens are inserted at time 0, so the doors move together over 0.5 seconds.
			tweenFlow.insert(0, ldt);
			tweenFlow.insert(0, rdt);
			
			tweenFlow.setOnCompleteHandler((a) => {
				onComplete();
			});
			
			tweenFlow.play();
			tweenFlow.autoRemoveOnComplete = true;
			
		}
		
		
		void AnimateClose(System.Action onCloseAnimationComplete)
		{
			SoundManager.sharedManager().playEffectAndDestroy(closeSound);
			
			GoTweenFlow tweenFlow = new GoTweenFlow();
			// The right door closes to the local origin and the left door to z -1.
			GoTween rdt = RightDoor.transform.localPositionTo(0.5f, new Vector3(0, 0, 0), false);
			rdt.easeType = GoEaseType.SineIn;
			
			GoTween ldt = LeftDoor.transform.localPositionTo(0.5f, new Vector3(0, 0, -1), false);
			ldt.easeType = GoEaseType.SineIn;
			
			tweenFlow.insert(0, rdt);
			tweenFlow.insert(0, ldt);
			
			tweenFlow.setOnCompleteHandler((a) => {
				onCloseAnimationComplete();
			});
			
			tweenFlow.play();
			tweenFlow.autoRemoveOnComplete = true;
		}
		
	}	
}
