/*
 * Animates a lobby airship that rocks in place and crosses the screen back and forth. Start begins
 * a rotation tween that reverses itself on each completion. It then computes an off-screen point
 * beyond each side, parks the ship at the right one and starts a coroutine. After ten seconds the
 * coroutine begins a linear crossing whose completion callback starts the crossing in the opposite
 * direction, with no end. Each crossing swaps the sprite and which particle group is active to
 * match the heading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MelriRia.GUI
{
	public class LegendSlotsLobbyMoreGamesAirship : MonoBehaviour 
	{
		private tk2dSprite sprite;
		private enum RotationDirection 
		{
			LEFT,
			RIGHT
		}
		
		public GameObject _leftParticlesGroup = null;
		public GameObject _rightParticlesGroup = null;
		
		private Vector3 outPosition;
		private Vector3 inPosition;
		
		private enum MotionDirection 
		{
			LEFT_TO_RIGHT,
			RIGHT_TO_LEFT
		}
		
		// Use this for initialization
		void Start () 
		{
			sprite = GetComponent<tk2dSprite>();
			StartRotateTween(RotationDirection.LEFT);
			
			outPosition = this.transform.position;
			// The out point lies one renderer width beyond x = 1024 and the in point one width
			// left of x = 0. A ship 200 wide therefore travels between 1224 and -200.
			outPosition.x = 1024 + this.renderer.bounds.size.x;
			
			inPosition = this.transform.position;
			inPosition.x = -this.renderer.bounds.size.x;
			
			this.transform.position = outPosition;
			StartCoroutine(AirshipFlightCoroutine());
		}
		// Update is called once per frame
		void Update () 
		{
		
		}
		
		private void StartRotateTween(RotationDirection direction)
		{
			// Each leg targets a z rotation of 5 or -5 over five seconds. The first call uses 5,
			// and every completion starts the opposite leg.
			float dir = direction == RotationDirection.LEFT ? 5f : -5f;
			
			var tweenConfig = new GoTweenConfig()
				.addTweenProperty(new RotationTweenProperty(new Vector3(0, 0, dir), false, true))
				.setEaseType(GoEaseType.SineInOut);
			
			var tween = new GoTween(this.transform, 5f, tweenConfig, (a) => { RotationDirection newDir = (direction == RotationDirection.RIGHT) ? RotationDirection.LEFT : RotationDirection.RIGHT;StartRotateTween(newDir); });
			Go.addTween(tween);		
		}
		
		IEnumerator AirshipFlightCoroutine()
		{
			yield return new WaitForSeconds(10f);
			// The first crossing starts from outPosition, where Start parked the ship, and heads
			// right to left.
			MoveInDirection(MotionDirection.RIGHT_TO_LEFT, 30f);
		}

		
		private void Move(MotionDirection direction, float duration)
		{
			// The given direction is flipped before delegating, so Move(LEFT_TO_RIGHT, d) flies
			// right to left.
			MotionDirection dir = direction == MotionDirection.LEFT_TO_RIGHT ? MotionDirection.RIGHT_TO_LEFT : MotionDirection.LEFT_TO_RIGHT;
			MoveInDirection(dir, duration);
		}
		
		private void MoveInDirection(MotionDirection direction, float duration)
		{
				Vector3 targetOutPosition;
				// The ship snaps to the start point of the chosen direction before each tween, so
				// every crossing begins fully off-screen.
				this.transform.position = direction == MotionDirection.LEFT_TO_RIGHT ? inPosition : outPosition;
                if (direction == MotionDirection.LEFT_TO_RIGHT)
				{
					targetOutPosition = outPosition;
					sprite.SetSprite("airship_right");
					_leftParticlesGroup.SetActive(false);
					_rightParticlesGroup.SetActive(true);
				}
				else
				{
					targetOutPosition = inPosition;
					sprite.SetSprite("airship_left");
					_leftParticlesGroup.SetActive(true);
					_rightParticlesGroup.SetActive(false);
				}
				
				var tweenConfig = new GoTweenConfig()
				.addTweenProperty(new PositionTweenProperty(targetOutPosition, false, false))
				.setEaseType(GoEaseType.Linear);
				
				// The callback reverses the direction and reuses the same duration, so 30-second
				// crossings alternate indefinitely.
				var tween = new GoTween(this.transform, duration, tweenConfig, (a) => { MotionDirection newDir = (direction == MotionDirection.LEFT_TO_RIGHT) ? MotionDirection.RIGHT_TO_LEFT : MotionDirection.LEFT_TO_RIGHT;MoveInDirection(newDir, duration); });
				Go.addTween(tween);		
		
		
		}
	}
}
