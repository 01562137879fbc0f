/*
 * On enable, may flip the object by rotating it 180 degrees around local Y and, separately, around
 * local Z, each with a 50% chance; the rotations add up across enables.
 */
using UnityEngine;

public class ToggleAnimation : MonoBehaviour {

	public bool randomFlipX = false;
	public bool randomFlipY = false;

	private void OnEnable() {
		if (randomFlipX)
			if (Random.Range (0, 2) == 1)
				ToggleX ();
		if (randomFlipY)
			if (Random.Range (0, 2) == 1)
				ToggleY ();
	}

	public void ToggleY(){
		 gameObject.transform.Rotate (0, 0, 180, Space.Self);
	}

	public void ToggleX(){
		 gameObject.transform.Rotate (0, 180, 0, Space.Self);
	}
}
