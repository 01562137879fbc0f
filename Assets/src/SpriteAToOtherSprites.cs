/*
 * Each frame, copies this object's sprite alpha onto every renderer in sprites while keeping their
 * own RGB.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAToOtherSprites : MonoBehaviour
{
	public SpriteRenderer[] sprites;

	private SpriteRenderer sprRend;

	void Awake () 
	{
		sprRend = gameObject.GetComponent<SpriteRenderer> ();
	}

	void Update()
	{
		foreach (SpriteRenderer sr in sprites) {
			Color temp = sr.color;
			temp.a = sprRend.color.a;
			sr.color = temp;
		}
	}
}
