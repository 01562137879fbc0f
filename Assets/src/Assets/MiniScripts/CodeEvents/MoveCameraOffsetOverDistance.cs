/*
 * Moves the play screen's camera offset in step with the car body's progress between two marker
 * points, along x for startZoom or y for startZoomY. Start polls every frame until a car instance
 * exists and caches its body transform, which the zoom coroutines rely on. Starting a zoom
 * replaces any running one. exitZoom stops it and eases the offset back to zero over
 * cameraResetDuration.
 */
using UnityEngine;
using System.Collections;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using Assets.Code.Screens;

namespace Assets.MiniScripts.CodeEvents
{
    class MoveCameraOffsetOverDistance : MonoBehaviour, IMB_Start
    {
        [SerializeField] private Vector3 start;
        [SerializeField] private Vector3 end;
        [SerializeField] private float cameraResetDuration;

        [SerializeField, NotNull] private Transform startPoint = null;
        [SerializeField, NotNull] private Transform endPoint = null;

        private Coroutine coroutine = null;
        private Transform bodyPosition = null;

        public void Start()
        {
            StartCoroutine("getBodyPosition");
        }

        IEnumerator getBodyPosition()
        {
            // Checks once per frame until PlayScreen has a car instance; bodyPosition stays null
            // before that.
            while (bodyPosition == null)
            {
                if (!PlayScreen.carInstance.isNone)
                    bodyPosition = PlayScreen.carInstance.get.body.transform;
                yield return null;
            }
        }

        public void startZoom()
        {
            if (coroutine != null)
                StopCoroutine(coroutine);
            coroutine = StartCoroutine(calculateZ());
        }

        public void startZoomY()
        {
            if (coroutine != null)
                StopCoroutine(coroutine);
            coroutine = StartCoroutine(calculateZ(true));
        }

        public void exitZoom()
        {
            if (coroutine != null)
                StopCoroutine(coroutine);
            tweenCamera(cameraResetDuration, Vector3.zero);
        }

        private IEnumerator calculateZ(bool lookY = false)
        {
            while (exitCondition(lookY))
            {
                // Before the start point (percent 0 or less) the offset is start; otherwise each
                // axis is interpolated. Each frame eases toward the result over 0.1 s, and once
                // the body reaches 100 percent the loop ends and the offset resets to zero.
                Vector3 v = getPositionPercent(lookY) > 0 ?
                    lookY ? new Vector3(getCameraPosY(start.x, end.x), getCameraPosY(start.y, end.y), getCameraPosY(start.z, end.z)) :
                            new Vector3(getCameraPos(start.x, end.x), getCameraPos(start.y, end.y), getCameraPos(start.z, end.z)) : start;
                tweenCamera(0.1f, v);
                yield return null;
            }
            tweenCamera(cameraResetDuration, Vector3.zero);
        }

        private void tweenCamera(float duration, Vector3 v)
        {
            // Applies only if a PlayScreen instance exists.
            foreach (var playScreen in PlayScreen.instance)
                playScreen.customCameraOffset = new CameraOffsetData(v, duration);
        }

        /// <summary>
        /// Example: percent 40 with start 0 and end 5 gives 5 * 40 / 100 + 0 = 2.
        /// </summary>
        private float getCameraPos(float start, float end) =>
            (end - start) * getPositionPercent() / 100 + start;

        private float getCameraPosY(float start, float end) =>
            (end - start) * getPositionPercent(true) / 100 + start;

        private bool exitCondition(bool lookY = false) =>
            lookY ? getPositionPercent(true) < 100 : getPositionPercent() < 100;

        /// <summary>
        /// The percentage of the way from startPoint to endPoint on one axis: with points at x 0
        /// and 10 and the body at 4 it gives 40. It is negative before the start and over 100 past
        /// the end.
        /// </summary>
        private float getPositionPercent(bool lookY = false) =>
            lookY ? 100 * (bodyPosition.position.y - startPoint.position.y) / (endPoint.position.y - startPoint.position.y) :
                    100 * (bodyPosition.position.x - startPoint.position.x) / (endPoint.position.x - startPoint.position.x);
    }
}
