/*
 * Shows a car as a UI icon. setCar replaces any previous icon with a fresh instance of the given
 * prefab and parents it under iconParent, or under the button itself if none is set. It then moves
 * the icon to the UI layer, scales it and shifts it by the prefab's icon offset.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code
{
	public class CarButton : MonoBehaviour
	{
		
		private CarSprites car;
        public Text carName;
        public Transform iconParent;
		
		[SerializeField] private UIDownScale _uiDownScale;
        public UIDownScale uiDownScale => _uiDownScale;

        public void setCar(CarSprites carPrefab)
		{
            if (car != null) Destroy(car.gameObject);

            Transform parent = iconParent ? iconParent : transform;
            car = Instantiate(carPrefab);
			car.transform.localPosition = Vector3.zero;
			// With worldPositionStays false, the zero local position set above is kept relative to
			// the new parent; the icon offset is added only after scaling.
			car.transform.SetParent(parent, false);
            car.gameObject.setLayerRecursively((int) SRLayers.UI);
            setCarScale(30);

            if (carName)
            {
                carName.text = carPrefab.title;
            }

            car.transform.localPosition += (Vector3) car.iconOffset;
		}

		protected void setCarScale(float scale)
		{
			// Example: scale 30 with iconScaleFactor 1.5 gives a uniform scale of 45.
			car.transform.localScale = Vector3.one * scale * car.iconScaleFactor;
		}

		public void toggleShadow(bool shadowActive)
		{
			car.carShadow.gameObject.SetActive(shadowActive);
		}
		
		private void debugDrawBounds2D(Bounds bounds, Color color)
        {
            Vector3 center = bounds.center;
            Vector3 ext = bounds.extents;
            // center+ext and center+ext2 are the top-right and bottom-right corners; the four
            // lines outline the rectangle and stay visible for 10 seconds.
            Vector3 ext2 = new Vector3(ext.x, -ext.y, ext.z);

            Debug.DrawLine(center + ext, center + ext2, color, 10f);
            Debug.DrawLine(center - ext, center + ext2, color, 10f);
            Debug.DrawLine(center - ext, center - ext2, color, 10f);
            Debug.DrawLine(center + ext, center - ext2, color, 10f);
        }
	}
}
