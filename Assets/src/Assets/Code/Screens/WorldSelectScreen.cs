/*
 * Builds one button per world from a template button and lays them out in a carousel paged by the
 * next and previous buttons and by swipes. Clicking an unlocked world pushes it on worldClick. A
 * locked world is first passed to offerToBuy, and if that declines, a dialog names the previous
 * world's listing title. Whenever the object is enabled, refresh binds each button to its world
 * again. initMission turns on mission labels for the worlds the current mission targets.
 */
using Assets.Code.Endless;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using Smooth.Collections;
using com.beltelor.LORVARELGame.Purchases;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Components.Swiping;

namespace Assets.Code.Screens {
    public class WorldSelectScreen : Screen {
        [SerializeField, NotNull] Transform worldButtonsContainer;
        [SerializeField, NotNull] WorldButton button;
        /// <summary>
        /// Button index i matches world index i; worldClicked and refresh rely on this.
        /// </summary>
        readonly List<WorldButton> buttons = new List<WorldButton>();
        private readonly Subject<WorldModel> _worldClick = new Subject<WorldModel>();
        public Observable<WorldModel> worldClick { get { return _worldClick; } }
        private ImmutableArray<WorldModel> worlds;
        /// <summary>Offers a locked world for coins; false when it is not offered.</summary>
        public Fn<WorldModel, bool> offerToBuy = _ => false;

        [SerializeField, NotNull] Carousel carousel;
        [SerializeField, NotNull] UIClickForwarder next, previous;
        [SerializeField, NotNull] SwipeMonoBehaviour swipe;
        [SerializeField, NotNull] GameObject[] noAdsObjectsToDisable;
        
        public void init(ImmutableArray<WorldModel> worlds, DialogFactory dialogFactory) {
            this.worlds = worlds;
            this.dialogFactory = dialogFactory;
            for (int i = 0; i < worlds.Length; i++) {
                var worldButton = Instantiate(button);
                var worldBindingDrasator = worlds[i].binding as WorldBindingDrasator;
                // Only Drasator bindings with a worldImage get an icon. Scale and offset go on the
                // icon container, and the image keeps its own local transform inside it.
                if (worldBindingDrasator != null && worldBindingDrasator.worldImage != null) {
                    GameObject worldImage = Instantiate(worldBindingDrasator.worldImage);
                    worldButton.worldIcon.localScale = Vector3.one * worldBindingDrasator.worldImageScale;
                    worldButton.worldIcon.localPosition = worldBindingDrasator.worldImageOffset;
                    worldImage.transform.SetParent(worldButton.worldIcon, false);
                    worldImage.setLayerRecursively(GameObjectLayer.UI);
                    SpriteRenderer[] spriteRenderers = worldImage.GetComponentsInChildren<SpriteRenderer>();
                    foreach (SpriteRenderer sr in spriteRenderers) {
                        sr.sortingLayerName = SRSortingLayers.Foreground;
                    }
                }
                worldButton.transform.SetParent(worldButtonsContainer, false);
                worldButton.gameObject.SetActive(true);
                // Copies i so that each click handler captures its own index rather than the loop
                // variable.
                int number = i;
                worldButton.onClick.subscribeWhileAlive(gameObject, _ => worldClicked(number));
                // Button labels count from 1, so worlds[0] shows 1.
                worldButton.setIndex(i + 1);
                buttons.Add(worldButton);
            }
            // The template is hidden after cloning; each clone was explicitly activated above.
            button.gameObject.SetActive(false);
            refresh();

            //init horizontal carousel
            carousel.elements.Clear();
            // Cleared first so the carousel holds exactly the world buttons, in world order.
            carousel.elements.AddAll(buttons.Select(worldButton => new CarouselGameObject(worldButton.gameObject)));
            next.onClick.subscribeWhileAlive(gameObject, _ => carousel.nextPage());
            previous.onClick.subscribeWhileAlive(gameObject, _ => carousel.prevPage());
            swipe.swipe.subscribeWhileAlive(gameObject, carousel.handleCarouselSwipe);
        }

        public void initMission(Option<MissionDataWithDesc> missionOpt, PlayerMissions.WorldLevelId highestLevel) {
            // All labels are turned off first, so when there is no mission, none stay visible.
            foreach (WorldButton button in buttons) button.setMissionLabelActive(false);
            
            foreach (var mission in missionOpt)
            if (mission.data.missionLevel.isSome || mission.data.type == MissionType.CompleteHighestLevel)
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].setMissionLabelActive(mission.isMissionForWorld((uint)i + 1, highestLevel));
                }
            }
        }
        /// <summary>
        /// Rebinds the buttons on every enable; before init the buttons list is empty, so this does
        /// nothing.
        /// </summary>
        void OnEnable() => refresh();

        /// <summary>
        /// For example, clicking locked world index 2 when offerToBuy returns false shows a dialog
        /// naming the title of worlds[1].
        /// </summary>
        private void worldClicked(int number) {
            WorldModel worldModel = worlds[number];
            if (worldModel.isUnlocked.value)
                _worldClick.push(worlds[number]);
            else if (!offerToBuy(worldModel))
                dialogFactory.createShortInfo(
                    $"To unlock this world finish {worlds[number - 1].binding.iapData.defaultLanguageListing.title}",
                    "Close", ModalDialog.ButtonColor.ORANGE, 200, null);
        }

        /// <summary>
        /// Reactivates every button and gives it its world again, so changes to a world show up on
        /// its button.
        /// </summary>
        public void refresh() {
            for (var i = 0; i < buttons.Count; i++)
            {
                buttons[i].gameObject.SetActive(true);
                buttons[i].setWorld(worlds[i]);
            }
        }

        /// <summary>
        /// Hides each object listed for the no-ads state; nothing here shows them again.
        /// </summary>
        public void disableNoAds() {
            foreach (var objectToDisable in noAdsObjectsToDisable) {
                objectToDisable.SetActive(false);
            }
        }
    }
}
