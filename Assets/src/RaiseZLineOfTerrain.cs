/*
 * Lets other code change bottomLineZ on the Level component of the object named "Level", and
 * restore the value read in Awake.
 */
using Assets.Code;
using UnityEngine;

public class RaiseZLineOfTerrain : MonoBehaviour {
	private Level level;
	private float savedZ;

	private void Awake() {
		level = GameObject.Find ("Level").gameObject.GetComponent<Level> ();
		savedZ = level.bottomLineZ;
	}

	public void raiseZLine(float z){
		level.bottomLineZ = z;
	}

	public void ResetZLine(){
		level.bottomLineZ = savedZ;
	}
}
