/*
 * Each DoLightening call fades the sprite's alpha from 0 up to 1 and back to 0, one step per
 * frame; fade speeds can be edited and later restored.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Lightening : MonoBehaviour {
	private bool allowToDoLightening = false;
	public float lighteningStartTime;
	public float lighteningEndTime;
	private bool finishedStart = false;

	private SpriteRenderer sprite;
	private Color tempColor;

	private float savedStartTime;
	private float savedEndTime;

	void Awake(){
		sprite = gameObject.GetComponent<SpriteRenderer> ();
		tempColor = sprite.color;
		tempColor.a = 0;
		sprite.color = tempColor;

		// Keeps the inspector values so the Reset methods can restore them after Edit calls.
		savedStartTime = lighteningStartTime;
		savedEndTime = lighteningEndTime;


	}

	void Update () {
		if (allowToDoLightening) {
			StartLightening ();
			if (finishedStart)
				EndLightening ();
		}
		// Fades write only to tempColor and reach the sprite here, so the alpha checks in
		// StartLightening and EndLightening see the previous frame's value.
		sprite.color = tempColor;

	}


	public void DoLightening(){
		ResetLightening ();
		allowToDoLightening = true;
	}

	public void EditLighteningStartTime(float time){
		lighteningStartTime = time; 
	}

	public void EditLighteningEndTime(float time){
		lighteningEndTime = time; 
	}

	public void ResetLighteningTime(){
		ResetLighteningEnd ();
		ResetLighteningStart ();
	}

	public void ResetLighteningStart (){
		lighteningStartTime = savedStartTime;
	}

	public void ResetLighteningEnd (){
		lighteningEndTime = savedEndTime;
	}

	private void ResetLightening(){
		tempColor.a = 0;
		allowToDoLightening = false;
			finishedStart = false;
	}
		
	private void StartLightening(){

		// The step is per frame, not per second: with a start time of 10, alpha rises by 0.01 per
		// frame and reaches 1 after about 100 frames.
		if (sprite.color.a < 1 && !finishedStart)
			tempColor.a += 0.001f * lighteningStartTime;
		else
			finishedStart = true;
	}

	private void EndLightening(){
		if (sprite.color.a > 0)
			tempColor.a -= 0.001f * lighteningEndTime;
		else {
			allowToDoLightening = false;
			finishedStart = false;

		}
	}
}
