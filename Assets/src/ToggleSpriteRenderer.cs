/*
 * Flips the SpriteRenderer horizontally or vertically on request, and on each enable, when
 * randomFlip is True, flips it horizontally with a 50% chance.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]

public class ToggleSpriteRenderer : MonoBehaviour {
	
	public enum RandomFlip{
		True,
		False
	}


	private SpriteRenderer sprite;
	public RandomFlip randomFlip = RandomFlip.False;

	internal void Awake() {
		sprite = gameObject.GetComponent<SpriteRenderer> ();
	}

	private void OnEnable() {
		// Range(0, 2) returns 0 or 1, giving even odds; because each flip toggles the current
		// state, a later enable can undo an earlier flip.
		if (randomFlip == RandomFlip.True)
			if (Random.Range (0, 2) == 1)
				ToggleX ();
	}

	public void ToggleX (){
		if (sprite.flipX) {
			sprite.flipX = false;
		} else {
			sprite.flipX = true;
		}
	}

	public void ToggleY (){
		if (sprite.flipY) {
			sprite.flipY = false;
		} else {
			sprite.flipY = true;
		}
	}
}
