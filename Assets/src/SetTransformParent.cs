/*
 * Detaches the object from its parent, leaving it at the scene root.
 */
using UnityEngine;

public class SetTransformParent : MonoBehaviour
{
	public void SetNullParent(){
		gameObject.transform.parent = null;
	}
}
