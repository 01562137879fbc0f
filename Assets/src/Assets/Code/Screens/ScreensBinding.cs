/*
 * Holds inspector-assigned references to the game's screens and a background object. init gathers
 * the core screens and any extra screens into one array. Extra screens are moved under the start
 * screen's parent. Every collected screen is then deactivated, so all of them begin hidden.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Endless;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens
{
    public class ScreensBinding : MonoBehaviour
    {
        public StartScreen start;
        public CarSelectScreenForwarder carSelect;
        public LevelSelectScreenForwarder levelSelect;
        public WorldSelectScreen worldSelect;
        public PlayScreen play;
        public LevelFinishedScreenForwarder levelFinished;
        public LoadingScreen loading;
        public SettingsScreen settings;
        public ReviveScreen revive;
        public MissionPopup missionPopup;
        public PuzzleSolveScreen puzzleSolveScreen;
        
        public GameObject background;

        /// <summary>
        /// Not serialized, so Unity neither saves it nor shows it in the inspector; only init fills
        /// it.
        /// </summary>
        [NonSerialized]
        public Screen[] allScreens;

        public void init(IEnumerable<Screen> additionalScreens)
        {
            List<Screen> screens = new List<Screen>
            {
                start,
                carSelect,
                levelSelect,
                worldSelect,
                play,
                levelFinished,
                loading,
                settings,
                revive,
                puzzleSolveScreen,
            };
            
            foreach (var other in additionalScreens)
            {
                // Passing false keeps the local transform values instead of preserving the world
                // placement.
                other.transform.SetParent(start.transform.parent, false);
                // Each extra screen is inserted at index 1, which pushes earlier ones down. Two
                // extras A then B end up in the order B, A.
                other.transform.SetSiblingIndex(1);
                screens.Add(other);
            }

            allScreens = screens.ToArray();

            foreach (Screen screen in allScreens)
            {
                screen.gameObject.SetActive(false);
            }
        }
        
    }
}
