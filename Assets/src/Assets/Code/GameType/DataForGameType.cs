/*
 * Holds the inspector-set configuration for one game type: worlds, music, prefabs, available cars,
 * default cars, IAPs and optional UI and sounds. Optional references are exposed as Option values,
 * and both validation and the IAP list go through gameIAPs.
 */
using System.Collections.Generic;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Sounds;
using Assets.Code.UI;
using AdvancedInspector;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

// ReSharper disable LocalVariableHidesMember

namespace Assets.Code.GameType {
    public class DataForGameType : MonoBehaviour, IMB_OnValidate {
        public enum DefaultCarsType {
            FIRST_WORLD_AND_ADDITIONAL,
            ADDITIONAL_ONLY,
        }
        
        public WorldBinding[] worlds;
        public ContinuousSoundInfo gameBackgroundMusic;
        public ContinuousSoundInfo menuMusic;
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the misspelled field name when
        /// scenes and prefabs load.
        /// </summary>
        [FormerlySerializedAs("backgrounAudioVolume")]
        public float backgroundAudioVolume = 1f;
        
        [Group("Optional")]
        [SerializeField] LogoUIBinding _logoUiPrefab;
        /// <summary>
        /// Callers get an Option from opt() instead of the raw serialized field, which may be left
        /// unassigned.
        /// </summary>
        public Option<LogoUIBinding> logoUiPrefab => _logoUiPrefab.opt();
        public GamePrefabs gamePrefabs;
        public CarsGroup availableCars;
        public GameIAPs gameIAPs;
        public DefaultCarsType defaultCarsType;
        [SerializeField, FormerlySerializedAs("additionalDefaultCars")] CarSprites[] _additionalDefaultCars;
        /// <summary>
        /// ensureNotNull() runs on every read, so callers need no null check on the serialized
        /// array.
        /// </summary>
        public CarSprites[] additionalDefaultCars => _additionalDefaultCars.ensureNotNull();
        [SerializeField] GreedyGameValues _greedyGame;
        public GreedyGameValues greedyGame => _greedyGame;

        [SerializeField] SoundInfo _startScreenSound;
        public Option<SoundInfo> startScreenSound => _startScreenSound.opt();

        [SerializeField] SoundInfo _carScreenSound;
        public Option<SoundInfo> carScreenSound => _carScreenSound.opt();

        /// <summary>
        /// Unity calls this in the editor when inspector values change, and the check is passed on
        /// to gameIAPs.
        /// </summary>
        public void OnValidate() {
            gameIAPs.OnValidate();
        }

        /// <summary>
        /// Virtual so subclasses can add purchases; the base returns gameIAPs.all alone.
        /// </summary>
        public virtual IEnumerable<UnvalidatedIAP> allIAPs() {
            return gameIAPs.all;
        }
    }
}
