/*
 * Sets scene fog: when any 2D collider enters this object's trigger, the fog color changes, while
 * SetGlobalFog copies the fog mode, density and start and end distances.
 */
using UnityEngine;

public class EditFogColor : MonoBehaviour {
	public Color color;
	public FogMode fogMode;
	public float fogDensity;
	public float startFog;
	public float endFog;

	void OnTriggerEnter2D(Collider2D other){
		RenderSettings.fogColor = color;
	}

	public void SetGlobalFog(){
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = startFog;
		RenderSettings.fogEndDistance = endFog;
	}
}
