/*
 * Plays a car's looping engine sound and an optional one-shot start sound, routing both into a
 * given mixer group. init must run first: it records the car, creates the AudioSource and starts
 * playback, and Update does nothing until then. Each frame Update derives pitch from the body's
 * speed and the forward flag last passed to fixedUpdate. It sets volume as the configured volume
 * times a settings multiplier and a pause multiplier.
 */
using UnityEngine;
using UnityEngine.Audio;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Sounds;

namespace Assets.Code
{
	public class CarAudio : MonoBehaviour, IMB_Update
    {
        public SoundInfo startEngine;
        public float audioDelay = 0;
        public AudioClip audioClip = null;
        public float volume = 1;
        public float initialPitch = 0.8f;
        public float speedPitch = 0.05f;
        public float maxPitch = 3;
        public bool onlyOnTouch = false;
        public float touchFadeSpeed = 1f;

        protected BaseCar car = null;
        protected AudioSource audio = null;

        private AudioSource startEngineAudio = null;
        protected float volumeMultiplier = 1;
        protected float pauseMultiplier = 1;
        private AudioMixerGroup carAudioMixerGroup;
        private bool goForward = false;

        public void init(BaseCar car, AudioMixerGroup carAudioGroup)
        {
            this.car = car;
            carAudioMixerGroup = carAudioGroup;
            // The subscription lasts while this GameObject lives; toggling sounds in settings
            // switches volumeMultiplier between 1 and 0, which Update applies on the next frame.
            Settings.soundsEnabled.subscribeWhileAlive(gameObject, enabled =>
            {
                volumeMultiplier = enabled ? 1 : 0;
            });
            
            audio = gameObject.AddComponent<AudioSource>();
            audio.clip = audioClip;
            audio.loop = true;
            audio.volume = volume * volumeMultiplier * pauseMultiplier;
            audio.outputAudioMixerGroup = carAudioMixerGroup;
            playAudio();
        }

        public virtual void fixedUpdate(bool goForward)
		{
			// Only stored here; Update reads it, so pitch rises with speed only while the car is
			// driven forward.
			this.goForward = goForward;
        }

        public virtual void Update()
        {
            if (car == null) return;

            var vel = car.body.velocity.magnitude;
            // Example: initialPitch 0.8, speedPitch 0.05 and speed 20 give 0.8 + 1.0 = 1.8; speed
            // 50 gives 3.3, which the next check caps at maxPitch 3.
            audio.pitch = initialPitch + (goForward ? vel * speedPitch : 0);
            if (audio.pitch > maxPitch) 
                audio.pitch = maxPitch;

            if (onlyOnTouch)
            {
                float volToBe = 0;
                // Fades toward full volume while either wheel touches something and toward silence
                // otherwise, from the volume the last frame left. It uses unscaled time, so the fade
                // keeps running when timeScale is 0.
                if (car.leftWheel.IsTouchingLayers() || car.rightWheel.IsTouchingLayers())
                {
                    volToBe = volume;
                }

                audio.volume = volumeMultiplier * pauseMultiplier * Mathf.Lerp(audio.volume, volToBe, Time.unscaledDeltaTime * touchFadeSpeed);
            }
            else
            {
                audio.volume = volume * volumeMultiplier * pauseMultiplier;
            }
        }

        public void pause()
        {
            // Takes effect on the next Update, which multiplies it into the volume; resume sets it
            // back to 1.
            pauseMultiplier = 0;
        }

        public void resume()
        {
            pauseMultiplier = 1;
        }

        public void stopAudio()
        {
            if (startEngineAudio) startEngineAudio.Stop();
            if (audio) audio.Stop();
        }
        
        private void playEngineStart()
        {
            if (Settings.soundsEnabled.value && startEngine)
            {
                startEngineAudio = startEngine.play(1);
                startEngineAudio.outputAudioMixerGroup = carAudioMixerGroup;
            }
        }

        public void playAudio()
        {
            // Returns if init has not yet created the source. The loop is scheduled on the DSP
            // clock audioDelay seconds ahead, so a positive delay lets the start sound play before
            // the loop begins.
            if(!audio) return;
            playEngineStart();
            audio.PlayScheduled(AudioSettings.dspTime + audioDelay);
        }

    }
}
