/*
 * Declares an empty component that requires a Screen component on its GameObject.
 */
using UnityEngine;

namespace MelriRia
{
	[RequireComponent(typeof(Screen))]
	public class SpecialGiftScreen : MonoBehaviour {		
			   			

	}
}
