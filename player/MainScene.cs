// The main scene: Main with its game data (two worlds of EndlessLevel.LEVEL_COUNT levels, four
// cars, coin packs, the refill-fuel and no-ads IAPs, missions) and the screens of ScreensBinding.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.Endless;
using Assets.Code.Firefighters;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Modules.Puzzle;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.ScreenElements;
using Assets.Code.MotuCodeEvents;
using Assets.Code.Triggers;
using Assets.MiniScripts.CodeEvents;
using Assets.modules.code_events.Events;
using Assets.Code.Utils;
using Assets.Code.Bindings;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Player {
  public static class MainScene {
    public const int WORLDS = 2;
    // Title, price in coins, world (from 1).
    public static readonly (string title, int price, int world)[] CARS = {
      ("Jeep", 0, 1), ("Truck", 150, 1), ("Buggy", 0, 2), ("Rocket", 400, 2)
    };
    // Coins, bonus coins, cents.
    public static readonly (int coins, int bonus, int cents)[] COIN_PACKS = { (500, 0, 99), (1500, 300, 299), (5000, 1500, 799) };

    // A prefab: a UI object with the component, filled (see B.fill).
    public static T prefab<T>(string name, Action<T> setup = null, int depth = 4) where T : Component {
      T made = null;
      EngineHost.prefab(() => {
        made = (T) B.part(name, null, typeof(T));
        setup?.Invoke(made);
        B.fill(made, depth);
        return made.gameObject;
      });
      return made;
    }

    static GameObject plainPrefab(string name) => EngineHost.prefab(() => new GameObject(name));

    static IAP.StoreData store(string sku, int cents) => new IAP.StoreData(sku, cents, new string[0], new IAP.VariantSku[0]);

    public static Transform tr(object o) => o is GameObject g ? g.transform : ((Component) o).transform;

    public static GameObject child(Component parent, string name, float x = 0) {
      var go = new GameObject(name);
      go.transform.SetParent(parent.transform, false);
      go.transform.localPosition = new Vector3(x, 0, 0);
      return go;
    }

    // A trigger collider: tagged, or on the layer.
    static GameObject trigger(GameObject go, string tag, int layer = 0) {
      go.tag = tag;
      go.layer = layer;
      go.AddComponent<Collider2D>();
      return go;
    }

    static GameObject coin(GameObject go) => trigger(go, "Untagged", (int) SRLayers.Coin);

    // A level: the start, a coin and the finish (a trigger tagged "finish") 50 m ahead.
    static Level level(int world, int n) => EngineHost.prefab(() => {
      var l = new GameObject($"Level{world}-{n}").AddComponent<Level>();
      l.playerStartPos = child(l, "Start").transform;
      coin(child(l, "Coin", 20));
      trigger(child(l, "Finish", 50), "finish");
      if (world == 1 && n == 2) riderEvent(l);
      if (world == 1 && n == 4) riderEvent(l, 2);
      if (world == 1 && n == 3) textBubble(l);
      // World 1 ends with an RC race and a firefighter level.
      if (world == 1 && n == 6) l.carPrefab = rcCar();
      if (world == 1 && n == 7) {
        l.carPrefab = firefighterCar();
        trigger(child(l, "Fire", 30), "fire");
      }
      return l.gameObject;
    }).GetComponent<Level>();

    // World 2's level: an endless level made of three parts 30 m long (the third holds a puzzle
    // piece); levels 1-5 are two parts each, then the endless and the puzzle level.
    static Level endlessLevel() => EngineHost.prefab(() => {
      var l = new GameObject("Level2").AddComponent<Level>();
      var e = l.gameObject.AddComponent<EndlessLevel>();
      var parts = Enumerable.Range(0, 3).Select(i => {
        var p = child(l, "Part" + (i + 1), 30 * i).AddComponent<EndlessPartBinding>();
        foreach (var (f, x) in new[] { ("startPos", 0), ("playerStartPos", 2), ("playerFinishPos", 28), ("endPos", 30) })
          p.set(f, child(p, f, x).transform);
        coin(child(p, "Coin", 15));
        return p;
      }).ToArray();
      trigger(child(parts[2], "PuzzlePiece", 10), "puzzle");
      EndlessLevel.LevelFromParts from(params int[] ps) => new EndlessLevel.LevelFromParts { parts = ps.Select(i => parts[i]).ToArray() };
      var finish = trigger(plainPrefab("Finish"), "finish");
      e.set("level", l).set("parts", parts).set("partsWithEvents", new EndlessPartBinding[0])
        .set("levels", new[] { from(0, 1), from(1, 0), from(0, 2), from(1, 2), from(2, 1) })
        .set("puzzleLevel", from(0, 2)).set("finishPrefab", finish).set("backgroundTerrainsPrefab", EngineHost.prefab(() => {
          var b = new GameObject("BackgroundTerrains").AddComponent<EndlessLevelBackgroundTerrains>();
          return b.set("backgroundTerrains", new[] { child(b, "terrain").AddComponent<Ferr2DT_PathTerrain>() }).gameObject;
        }).GetComponent<EndlessLevelBackgroundTerrains>());
      return l.gameObject;
    }).GetComponent<Level>();

    // The rider (a Spine character) and a rider event: the car stops at carPosition, the rider
    // runs to the event's spot and dances.
    static ChhotaAnimations rider() => EngineHost.prefab(() => {
      var a = new GameObject("Rider").AddComponent<ChhotaAnimations>();
      a.animation = child(a, "skeleton").AddComponent<SkeletonAnimation>();
      a.skeletonRenderer = a.animation.gameObject.AddComponent<MeshRenderer>();
      foreach (var f in typeof(ChhotaAnimations).GetFields().Where(f => f.FieldType == typeof(string))) f.SetValue(a, f.Name);
      return a.gameObject;
    }).GetComponent<ChhotaAnimations>();

    static void riderEvent(Level l, int steps = 1) {
      var e = trigger(child(l, "RiderEvent", 30), "Untagged", (int) SRLayers.Chhota_event).AddComponent<ChhotaEvent>();
      e.carPosition = child(e, "carPosition").transform;
      // A later step waits for a tap on the rider button (7 s, then the rider goes back).
      e.events = Enumerable.Range(1, steps).Select(i => new ChhotaEvent.EventData {
        character = new ChhotaEvent.AnimData { position = child(e, i == 1 ? "riderPosition" : "riderPosition" + i).transform },
        buttonPosition = child(e, i == 1 ? "buttonPosition" : "buttonPosition" + i).transform,
        customTimeout = new com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat()
      }).ToArray();
      // The camera chases the rider before the jump and comes back at the end; the engine is quiet meanwhile.
      T ev<T>() where T : CodeEvent => child(e, typeof(T).Name).AddComponent<T>();
      e.beforeJump = new CodeEvent[] {
        ev<CameraChaseEvent>().set("transformToChase", e.events[0].character.position).set("duration", 1f),
        ev<CodeEventSetCarAudioActive>().set("active", false)
      };
      e.finishedEverything = new CodeEvent[] {
        ev<CameraResetChaseEvent>().set("duration", 1f), ev<CodeEventSetCarAudioActive>().set("active", true)
      };
      B.fill(e, 1);
    }

    // A text bubble (on its own canvas) that types its text when the car's body enters.
    static void textBubble(Level l) {
      var go = trigger(child(l, "BubbleTrigger", 10), "Untagged");
      var bubble = B.add<TextBubbleBinding>(go.transform, "bubble");
      bubble.gameObject.AddComponent<Canvas>();
      bubble.text = B.add<Text>(bubble.transform, "text");
      bubble.text.text = "Watch out, a bridge ahead!";
      B.fill(bubble);
      B.fill(go.AddComponent<TextBubbleOnTrigger>().set("textBubble", bubble), 1);
    }

    // The physics car: a body and two wheels joined to it by motor joints.
    static BaseCar carPrefab(Action<BaseCar> setup = null) => EngineHost.prefab(() => {
      var car = new GameObject("Car").AddComponent<Car>();
      Rigidbody2D part(string name) {
        var go = child(car, name);
        go.AddComponent<Collider2D>();
        return go.AddComponent<Rigidbody2D>();
      }
      car.body = part("body");
      car.body.gameObject.layer = (int) SRLayers.Body;
      car.leftWheel = part("leftWheel");
      car.rightWheel = part("rightWheel");
      car.body.gameObject.AddComponent<WheelJoint2D>();
      car.body.gameObject.AddComponent<WheelJoint2D>();
      car.set("centerOfMass", child(car, "centerOfMass").transform);
      setup?.Invoke(car);
      B.fill(car, 0);
      return car.gameObject;
    }).GetComponent<BaseCar>();

    static T playUI<T>(Action<T> setup = null) where T : StandardPlayUI => prefab<T>("PlayUI", ui => {
      foreach (var (f, text) in new[] { ("leftTilt", "<"), ("rightTilt", ">") })
        Scenes.label(ui.set(f, B.add<UIDownUp>(ui.transform, f)).get<Component>(f), text);
      Scenes.label(ui.goButton = B.add<UIDownUp>(ui.transform, "goButton"), "Go");
      setup?.Invoke(ui);
    });

    // An RC car: turbo button (2 s, 4 s cool-down) and the finishing place.
    static BaseCar rcCar() => carPrefab(car => car.customGameUIPrefab = playUI<RCPlayUI>(ui => {
      var c = (Car) car;
      var turbo = new RCPlayUI.CarSpeedParameters(c).set("maxSpeed", c.maxSpeed * 2).set("wheelSpeed", c.wheelSpeed * 2);
      ui.set("turbo", labelled(ui.transform, "turbo", "Turbo")).set("turboDuration", 2f).set("turboCooldown", 4f).set("turboParameters", turbo);
      ui.set("finishCounter", B.add<FinishPlaceCounter>(ui.transform, "finishCounter").set("placeText", B.add<Text>(ui.transform, "place")));
    }));

    // A firefighter car: a water cannon on the body; the UI's water and monkey buttons.
    static BaseCar firefighterCar() => carPrefab(car => {
      B.fill(child(car.body, "cannon").AddComponent<FirefighterCannon>(), 0);
      car.customGameUIPrefab = playUI<FirefighterPlayUI>(ui => {
        ui.water = labelled(ui.transform, "water", "Water");
        ui.monkey = labelled(ui.transform, "monkey", "Monkey");
        ui.monkeys = new[] { plainPrefab("Monkey") };
      });
    });

    static WorldBinding world(Transform parent, int w) {
      var wb = child(parent, $"World{w}").AddComponent<WorldBindingDrasator>();
      wb.prefix = $"world{w}";
      wb.iapData.uniqueId = $"world{w}";
      wb.iapData.defaultLanguageListing.title = $"World {w}";
      // World 2 can be bought for coins before world 1 is won.
      if (w == 2) wb.coinsPrice = 100;
      var endless = w == 2 ? endlessLevel() : null;
      if (w == 2) {
        // A 3x1 picture puzzle: levels 3, 4 and 5 each hide one piece (the puzzle level's button
        // opens the puzzle, so that level is not played).
        wb.puzzleBox = EngineHost.prefab(() => new GameObject("PuzzleBox")).AddComponent<PuzzleBox>();
        wb.puzzleBox.height = 1;
        // The picture: a blank material.
        var picture = (Material) System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Material));
        picture.name = "Picture";
        picture.color = Color.white;
        wb.puzzleBox.material = picture;
        wb.puzzlePartsForLevels = Enumerable.Range(0, EndlessLevel.LEVEL_COUNT).Select(i => new PuzzlePartsForLevel {
          parts = i >= 2 && i <= 4 ? new[] { new PuzzlePartsForLevel.Part { x = i - 2 } } : new PuzzlePartsForLevel.Part[0]
        }).ToArray();
      }
      wb.levels = Enumerable.Range(1, EndlessLevel.LEVEL_COUNT).Select(n => endless ?? level(w, n)).ToArray();
      wb.backgroundEither.sprite = B.blankSprite;
      wb.worldImage = plainPrefab($"World{w}Image");
      wb.carSelectScreen = w == 2
        ? prefab<CarSelectScreenAdvanced>("CarSelectScreen", s => s.set("button", prefab<CarButton>("CarButton")))
        : (CarSelectScreenBase) prefab<CarSelectScreen>("CarSelectScreen", s => s.set("boostList", new List<BoostIconBinding> {
          prefab<BoostIconBinding>("BoostIcon", b => b.boostName = "Boost")
        }));
      if (w == 1) {
        // The boost's price shows and hides with its container.
        var boost = wb.carSelectScreen.get<BoostBinding>("boostBindingPrefab");
        boost.priceText.transform.SetParent(boost.priceTextContainer, false);
      }
      wb.levelSelectScreen = w == 1 ? levelPanel<LevelSelectPanelGrid>() : levelPanel<LevelSelectPanelSimple>();
      var finished = prefab<LevelFinishedScreenDrasator>("LevelFinishedScreen",
        s => s.set("stars", Enumerable.Range(1, 3).Select(i => B.ui("star" + i, s.transform)).ToArray()));
      // The won and lost views hold their own texts and buttons.
      tr(finished.get("doubleAd")).SetParent(finished.get<GameObject>("doubleAdContainer").transform, false);
      foreach (var (view, parts) in new[] {
        ("wonGO", new[] { "levelFinishText", "restartOnWin", "homeOnWin", "next", "doubleAdContainer" }),
        ("lostGO", new[] { "levelFailedText", "restartOnLose", "homeOnLose" })
      }) foreach (var f in parts) tr(finished.get(f)).SetParent(finished.get<GameObject>(view).transform, false);
      wb.levelFinishedScreen = finished;
      return wb;
    }

    // A level button with its click forwarder, filled (lock image, mission label).
    static LevelButton levelButton(Transform parent, string name) {
      var b = B.add<LevelButton>(parent, name);
      b.set("uiClickForwarder", b.gameObject.AddComponent<UIClickForwarder>());
      return B.fill(b);
    }

    // The simple panel holds its level buttons, one per level; the grid panel gets the page and
    // button templates and lays out four levels to a page.
    static T levelPanel<T>() where T : LevelSelectPanelBase => prefab<T>("LevelSelectScreen", s => {
      if (s is LevelSelectPanelGrid) {
        s.set("grid", EngineHost.prefab(() => B.ui("Page", null))).set("levelsPerScreen", 4)
          .set("button", EngineHost.prefab(() => levelButton(null, "Level").gameObject).GetComponent<LevelButton>());
        return;
      }
      for (var i = 1; i <= EndlessLevel.LEVEL_COUNT; i++) {
        var b = levelButton(s.transform, "Level" + i);
        Scenes.label(b, "Level " + i);
        // The simple panel marks the levels with a puzzle part still to find.
        b.set("puzzlePartIcon", new com.beltelor.LORVARELLib.unity_serialization.UnityOptionGameObject()
          .set("_isSome", true).set("_value", B.ui("puzzlePart", b.transform)));
      }
    });

    static CarSprites car(int i, WorldBinding w) {
      var (title, price, world) = CARS[i];
      return EngineHost.prefab(() => {
        var c = new GameObject(title).AddComponent<CarSprites>();
        c.title = title;
        c.price = price;
        c.uniqueId = "car" + (i + 1);
        c.types = new[] { new WorldCarType { world = w } };
        foreach (var part in new[] { "body", "leftWheel", "rightWheel" }) c.set(part, child(c, part).transform);
        if (world == 2) {
          // World 2's cars show stats on the advanced car select; the dearer one needs 6 stars.
          var stats = c.gameObject.AddComponent<CarAdvancedStats>();
          stats.buttonImage = B.blankSprite;
          stats.maxSpeed = 60 + price / 10f;
          stats.acceleration = 70 + price / 20f;
          if (price > 0) c.gameObject.AddComponent<CarUnlockCondition>().starCount = 6;
        }
        // The Jeep carries the rider and has the engine sound (the Truck its sick variant).
        if (i == 0) {
          var seat = child(c, "rider").AddComponent<ChhotaCarSpritesBinding>();
          seat.characterPosition = seat.transform;
        }
        if (i < 2) {
          c.customAudio = i == 0 ? c.gameObject.AddComponent<CarAudio>() : c.gameObject.AddComponent<CarAudioWithSick>();
          c.customAudio.audioClip = new AudioClip();
        }
        c.carShadow = child(c, "shadow").AddComponent<SpriteRenderer>();
        B.fill(c, 0);
        return c.gameObject;
      }).GetComponent<CarSprites>();
    }

    static DataForGameTypeDrasator gameData(Transform parent) {
      var d = child(parent, "GameData").AddComponent<DataForGameTypeDrasator>();
      d.worlds = Enumerable.Range(1, WORLDS).Select(w => world(d.transform, w)).ToArray();
      var cars = new CarsGroup { name = "Cars" };
      cars.carList = CARS.Select((c, i) => car(i, d.worlds[c.world - 1])).ToList();
      d.availableCars = cars;
      d.defaultCarsType = DataForGameType.DefaultCarsType.ADDITIONAL_ONLY;
      d.set("_additionalDefaultCars", cars.carList.Where(c => c.price == 0).ToArray());
      d.gameIAPs = new GameIAPs { noAds = new NonConsumableIAP(store("no_ads", 199), store("no_ads", 199)) };
      d.refillFuel = new ConsumableIAP(store("refill_fuel", 99), store("refill_fuel", 99));
      d.currencyModule = new CurrencyModule {
        GameEnergyView = prefab<GameEnergyView>("EnergyView"),
        gameCoinsView = prefab<GameCoinsView>("CoinsView"),
        shopScreen = shop(),
        dailyRewards = prefab<DailyRewards>("DailyRewards")
      };
      d.currencyModule.set("_buyCoins", COIN_PACKS.Select((p, i) => new VirtualCurrencyIAP(
        store($"coins_{i + 1}", p.cents), store($"coins_{i + 1}", p.cents), p.coins, p.bonus
      )).ToArray());
      d.gamePrefabs = new GamePrefabs {
        // It makes its own text, input and buttons.
        dialogPrefab = EngineHost.prefab(() => B.ui("Dialog", null).AddComponent<ModalDialog>().gameObject).GetComponent<ModalDialog>(),
        settingsButton = button("SettingsButton", "Settings"),
        backButton = button("BackButton", "Back"),
        leaderBoardButton = button("AchievementsButton", "Achievements"),
        shoppingcartButton = button("ShopButton", "Shop")
      };
      d.playerMissions = new PlayerMissions {
        missions = new[] {
          new PlayerMissions.Mission { type = MissionType.CompleteLevel, description = "Finish level 1", world = 1, level = 1, reward = 50 },
          new PlayerMissions.Mission { type = MissionType.CompleteLevel, description = "Finish level 3", world = 1, level = 3, reward = 100 },
          new PlayerMissions.Mission { type = MissionType.CompleteHighestLevel, description = "Finish your next level", reward = 150 }
        }
      };
      d.set("_startScreenBackground", plainPrefab("StartScreenBackground"));
      B.fill(d, 1);
      return d;
    }

    static UIClickForwarder labelled(Transform parent, string name, string text) {
      var b = B.add<UIClickForwarder>(parent, name);
      Scenes.label(b, text);
      return b;
    }

    static ShopScreen.ShopButton shopButton(Transform parent, string name) {
      var b = labelled(parent, name, "Buy");
      return new ShopScreen.ShopButton { button = b, price = B.add<Text>(b.transform, "price"), amount = B.add<Text>(b.transform, "amount") };
    }

    // The shop: a coins tab with one button per coin pack, an energy tab with the refill.
    static ShopScreen shop() => prefab<ShopScreen>("ShopScreen", s => {
      var coins = B.ui("coinsTab", s.transform);
      var energy = B.ui("energyTab", s.transform);
      s.set("tabs", new[] { coins, energy });
      s.set("tabButtons", new[] { labelled(s.transform, "coinsTabButton", "Coins"), labelled(s.transform, "energyTabButton", "Energy") });
      s.buyCoinsButtons = COIN_PACKS.Select((_, i) => shopButton(coins.transform, "pack" + (i + 1))).ToList();
      s.buyEnergyTab.buyButton = shopButton(energy.transform, "refill");
      s.buyEnergyTab.fuel = B.add<Text>(energy.transform, "fuel");
      var acquired = s.set("coinsAcquiredPanel", B.ui("coinsAcquiredPanel", s.transform)).get<GameObject>("coinsAcquiredPanel").transform;
      s.set("collect", labelled(acquired, "collect", "Collect")).set("coinsAcquiredAmount", B.add<Text>(acquired, "coinsAcquiredAmount"));
    });

    static RectTransform button(string name, string text) =>
      (RectTransform) prefab<UIClickForwarder>(name, b => Scenes.label(b, text)).transform;

    public static Main build() {
      var main = new GameObject("Main").AddComponent<Main>();
      main.gameData = gameData(main.transform);
      main.background = child(main, "Background").AddComponent<SpriteRenderer>();
      main.menuTerrain = child(main, "MenuTerrain").AddComponent<Ferr2DT_PathTerrain>();
      main.backgroundAudio = child(main, "BackgroundAudio").AddComponent<AudioSource>();
      main.splashGo = plainPrefab("Splash");
      main.smokeGo = plainPrefab("Smoke");
      main.audioBinding = B.fill(child(main, "Audio").AddComponent<AudioBinding>());

      var canvas = B.ui("Canvas", null).AddComponent<Canvas>().transform;
      var screens = B.add<ScreensBinding>(canvas, "Screens");
      screens.worldSelect = B.fill(B.add<WorldSelectScreen>(screens.transform, "worldSelect")
        .set("button", prefab<WorldButton>("WorldButton")));
      screens.play = B.add<PlayScreen>(screens.transform, "play")
        .set("defaultCarPrefab", carPrefab()).set("defaultPlayUI", playUI<StandardPlayUI>()).set("gummyBearPrefab", rider());
      B.fill(screens.play.set("coinPrefab", coin(plainPrefab("Coin"))));
      Scenes.label(screens.play.get<Component>("chhotaEventButton"), "Rider");
      B.fill(screens.play.get<Component>("chhotaEventButton").gameObject.AddComponent<ChhotaEventForcer>());
      // The settings screen's sound toggle.
      screens.settings = B.add<SettingsScreen>(screens.transform, "settings");
      var sound = B.add<SoundToggle>(screens.settings.transform, "sound");
      sound.gameObject.AddComponent<UIClickForwarder>();
      Scenes.label(sound, "Sound");
      foreach (var f in new[] { "on", "off" }) sound.set(f, B.ui(f, sound.transform));
      B.fill(screens.settings);
      // The redeem field shows and hides with its line.
      tr(screens.settings.redeemField).SetParent(screens.settings.get<GameObject>("redeemCodeLine").transform, false);
      B.fill(screens);
      // The popup's parts show with its animated panel.
      var popup = screens.missionPopup.get<Component>("popupAnimation");
      foreach (Transform t in screens.missionPopup.transform)
        if (t != popup.transform) t.SetParent(popup.transform, false);
      popup.gameObject.SetActive(false);
      Scenes.label(screens.start.start, "Play").transform.SetParent(screens.start.get<GameObject>("playButton").transform, false);
      Scenes.label(screens.start.get<GameObject>("vootTv").transform, "Voot TV");
      main.screens = screens;
      main.additionalButtonsPanel = (RectTransform) B.ui("additionalButtons", canvas).transform;
      main.noAds = B.add<UIClickForwarder>(canvas, "noAds");
      Scenes.label(main.noAds, "No ads");
      main.offerwallButtonPositions = B.fill(B.add<OfferwallButtonPositions>(canvas, "offerwall"));
      main.canvasForeground = (RectTransform) B.ui("foreground", canvas).transform;
      // The parental gate (purchases on iPhone) waits hidden on the foreground.
      var gate = B.add<ParentalGate>(main.canvasForeground, "parentalGate");
      gate.set("buttons", Enumerable.Range(1, 4).Select(i => B.fill(B.add<ParentalButton>(gate.transform, "number" + i))).ToArray());
      Scenes.label(B.fill(gate).get<UIClickForwarder>("cancel"), "Cancel");
      gate.gameObject.SetActive(false);
      return main;
    }
  }
}
