/*
 * Holds the visual side of a car and ties it to a BaseCar's physics. In play, init attaches the
 * sprites to the car body, sets up wheel sprites, spawns optional cargo that FixedUpdate keeps on
 * the body, and starts custom audio. In menus, initMenu only prepares wheel sprites for
 * rotateWheels. lateUpdate, called from outside, syncs the wheel sprites and drives the animator
 * or Spine timescale from the left wheel. fadeIn and fadeOut run one alpha coroutine at a time
 * over every child sprite and skeleton, publishing the current alpha through alpha.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using UnityEngine.Audio;
using Assets.Code.Screens.PlayUI;
using Spine.Unity;
using System.Collections;
using UnityEngine.Events;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Logger;
using DG.Tweening;
using Assets.Code.Sounds;

namespace Assets.Code
{
	public class CarSprites : MonoBehaviour, IMB_OnValidate, IMB_FixedUpdate
    {
		private const string GROUP_IAPS = "iaps";
		
		[Group(GROUP_IAPS)]
		public WorldCarType[] types;
        public Transform body;
        public Transform leftWheel;
        public Transform rightWheel;
        public SpriteRenderer carShadow;
        public Vector2 iconOffset;
        public float iconScaleFactor = 1;
        public Rigidbody2D cargoPrefab;
        public Animator animator;
        public SkeletonAnimation skeletonAnimation;
        public float animatorSpeedRatio;
        public Material customBikerMaterial;
        public CarAudio customAudio;
        [Tooltip("Particles that will be enabled on next frame")] public ParticleSystem particles;
        public UnityEvent onInitialize;
        public ChhotaCarParticles chhotaParticles;
        [SerializeField] private SoundInfo _carSelectSound;

        public Option<SoundInfo> carSelectSound => _carSelectSound.opt();

        public int price;
        public string title;
        public string uniqueId;

        private Rigidbody2D cargo;
        private BaseCar car;
        private WheelSprite leftSprite;
        private WheelSprite rightSprite;
        private Option<Coroutine> fadingCoroutine;

        private readonly IRxRef<float> _alpha = RxRef.a(1f);
        public IRxVal<float> alpha => _alpha;

        public void init(BaseCar car, AudioMixerGroup carAudioGroup)
        {
	        this.car = car;

	        if (customBikerMaterial != null)
	        {
		        // This runs before the reparenting below, so it affects the renderers that are
		        // under the car at this point.
		        var spriteRenderers = car.GetComponentsInChildren<SpriteRenderer>();
		        foreach (var spriteRenderer in spriteRenderers)
			        spriteRenderer.sharedMaterial = customBikerMaterial;
	        }

	        // Zeroing the local pose after parenting puts the sprites exactly on the physics body,
	        // so they move with it.
	        transform.parent = car.body.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            // A wheel sprite is set up only when both the sprite transform and the physics wheel
            // exist; a car missing either keeps that side unsynced.
            if (leftWheel && car.leftWheel)
            {
                leftSprite = leftWheel.gameObject.EnsureComponent<WheelSprite>();
                leftSprite.init(car.leftWheel, car);
            }
            if (rightWheel && car.rightWheel)
            {
                rightSprite = rightWheel.gameObject.EnsureComponent<WheelSprite>();
                rightSprite.init(car.rightWheel, car);
            }
            if (cargoPrefab != null)
            {
                cargo = Instantiate(cargoPrefab, car.body.transform.position, car.body.transform.rotation);
            }
            
            if (customAudio)
            {
	            customAudio.init(car, carAudioGroup);
            }

            onInitialize.Invoke();
        }

        public void rotateWheels(float amount)
		{
            if (animator)
            {
                // In menus the animator runs at a fixed speed of 1 while the wheel sprites turn by
                // the given amount; wheel sprites exist only after initMenu or init.
                animator.SetFloat("speed", 1);
            }
            
            leftSprite?.rotateWheelsInMenu(amount);
			rightSprite?.rotateWheelsInMenu(amount);
		}

		public void initMenu()
		{
			if (leftWheel) leftSprite = leftWheel.gameObject.EnsureComponent<WheelSprite>();
			if (rightWheel) rightSprite = rightWheel.gameObject.EnsureComponent<WheelSprite>();
		}

        public void lateUpdate(bool wheelPositionsLocked)
        {
            if (car == null) return;

            leftSprite?.onLateUpdate(wheelPositionsLocked);
            rightSprite?.onLateUpdate(wheelPositionsLocked);

            if (animator != null)
            {
                var angularVel = car.leftWheel.angularVelocity;

                animator.SetFloat("speed", angularVel * animatorSpeedRatio);
            }

            if (skeletonAnimation != null)
            {
                var angularVel = car.leftWheel.angularVelocity;

                // Unlike the animator speed, which may go negative, the Spine timescale is clamped
                // at 0: angular velocity -200 with ratio 0.01 gives -2, so the skeleton stops.
                skeletonAnimation.timeScale = Mathf.Max(angularVel * animatorSpeedRatio, 0f);
            }
        }

        public void FixedUpdate()
        {
            if (cargo != null)
            {
                // Moves the cargo through the physics engine to the body's pose on each step, so
                // it follows the car.
                cargo.MovePosition(car.body.position);
                cargo.MoveRotation(car.body.rotation);
            }
        }
        
        public void OnValidate()
        {
	        try
	        {
		        // Keeps at least one entry in types, replacing a null or empty array with one
		        // holding a single default element; errors are logged with the object's name and
		        // rethrown.
		        if ((types?.Length ?? 0) == 0)
		        {
			        types = new WorldCarType[1];
		        }
	        }
	        catch (Exception e)
	        {
		        Log.d.error($"For object '{gameObject.name}'", e);
		        throw;
	        }
        }
        
        private void toggleCarLightLoop(bool lightsOn)
        {
	        // Acts only when the car is a Car that has lights; their tweens are resumed or paused
	        // together.
	        foreach (var carLights in (car as Car).opt().flatMap(c => c.getCarLightsOpt()))
	        {
		        if (lightsOn)
			        carLights.DOPlay();
		        else
			        carLights.DOPause();
	        }
        }

        public void fadeOut(float time, float targetAlpha = 0f)
        {
	        toggleCarLightLoop(false);
	        
	        fadeAllSpritesAndSkeletons(targetAlpha, time);
        }

        public void fadeIn(float time)
        {
	        // The lights resume only after the fade time has passed in real time, whereas fadeOut
	        // pauses them at once.
	        ASync.WithDelay(time, () => toggleCarLightLoop(true), this,
		        TimeScale.Realtime);
	        
	        fadeAllSpritesAndSkeletons(1, time);
        }

        private void fadeAllSpritesAndSkeletons(float targetAlpha, float time)
        {
	        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
	        var spineRenderers = GetComponentsInChildren<SkeletonAnimation>(true);

	        // The start alpha comes from the first sprite renderer, or else from the first
	        // skeleton; with neither, the loop below doesn't run and nothing fades. Inactive
	        // children are included.
	        var color = spriteRenderers.get(0).map(a => a.color) || 
	                    spineRenderers.get(0).map(a => a.Skeleton.GetColor());
	        
	        foreach (Color startColor in color)
	        {
		        // Stops any running fade first, so two coroutines never write alpha at the same
		        // time.
		        foreach (Coroutine coroutine in fadingCoroutine)
			        StopCoroutine(coroutine);
			        
		        fadingCoroutine = StartCoroutine(spriteAndSkeletonAlphaFade(spriteRenderers, spineRenderers, startColor.a, targetAlpha, time)).some();
	        }
        }

        private IEnumerator spriteAndSkeletonAlphaFade(SpriteRenderer[] srArray, SkeletonAnimation[] spineArray, float from, float to, float time)
        {
	        // Uses unscaled time, so fades run while the game is paused. Example: fading from 1 to
	        // 0, when the interval reports 0.5 every renderer gets alpha 0.5, whatever its own
	        // alpha was.
	        var interval = new CoroutineInterval(time.seconds(), TimeScale.UnityUnscaled);
	        foreach (var percentage in interval)
	        {
		        _alpha.value = Mathf.Lerp(from, to, percentage.value);
		        
		        setAlphaValue(srArray, spineArray);
		        yield return null;
	        }
	        // Sets the exact target after the interval ends, so the result doesn't depend on the
	        // last frame's percentage.
	        _alpha.value = to;
	        
	        setAlphaValue(srArray, spineArray);
        }

        private void setAlphaValue(SpriteRenderer[] srArray, SkeletonAnimation[] spineArray)
        {
	        foreach (var spriteRenderer in srArray)
		        spriteRenderer.color = spriteRenderer.color.withAlpha(_alpha.value);

	        foreach (var spineAnimation in spineArray)
		        spineAnimation.skeleton.SetColor(spineAnimation.skeleton.GetColor().withAlpha(_alpha.value));
        }

        private IEnumerator spriteAlphaFade(float from, float to, float time)
        {
	        // Same timing as the fade above, but it only updates the alpha value and leaves the
	        // renderers untouched.
	        var interval = new CoroutineInterval(time.seconds(), TimeScale.UnityUnscaled);
	        foreach (var percentage in interval)
	        {
		        _alpha.value = Mathf.Lerp(from, to, percentage.value);
		        yield return null;
	        }
	        _alpha.value = to;
        }
    }
}
