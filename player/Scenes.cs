// The scenes the game loads, built as the editor saved them: the Loader scene here, the main scene
// in MainScene.cs.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Init;
using Code.Init;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Player {
  /// <summary>
  /// Builds the game's scenes in code and registers them with the engine host by name, so that
  /// loading a scene by name runs its builder.
  /// </summary>
  public static class Scenes {
    public static readonly string LOADER = SRScenes.Loader.name, MAIN = SRScenes.Main.name;

    /// <summary>
    /// Program.start calls this before it loads the Loader scene, so both builders and the
    /// permission explanations resource are already known to the host when the first load runs.
    /// </summary>
    public static void registerAll() {
      EngineHost.registerScene(LOADER, () => loader());
      EngineHost.registerScene(MAIN, () => MainScene.build());
      EngineHost.resource(AndroidPermissionAskerExplanations.RESOURCE_PATH, new AndroidPermissionAskerExplanations());
    }

    // A text on the object (a button's label).
    public static Text label(Component c, string text) {
      var t = c.gameObject.AddComponent<Text>();
      t.text = text;
      return t;
    }

    /// <summary>
    /// Moves each GameObject that owner.get returns for the given field names under parent; with
    /// worldPositionStays false they keep their local position, so it is now measured from parent.
    /// </summary>
    static void under(Component parent, object owner, params string[] fields) {
      foreach (var f in fields) owner.get<GameObject>(f).transform.SetParent(parent.transform, false);
    }

    /// <summary>
    /// Builds the Loader root with an AudioListener child, and a Canvas holding the consent gate,
    /// the age gate, a slider and a status text, then wires these into the Loader's fields by name.
    /// </summary>
    public static Loader loader() {
      var loader = new GameObject("Loader").AddComponent<Loader>();
      var listener = new GameObject("AudioListener").AddComponent<AudioListener>();
      listener.transform.SetParent(loader.transform, false);
      var canvas = B.ui("Canvas", null).AddComponent<Canvas>().transform;

      var consent = B.fill(B.add<ConsentGate>(canvas, "ConsentGate"));
      B.add<Text>(consent.transform, "message").text =
        "We care about your privacy. Please read our privacy policy and tap Continue.";
      label(consent.get<Component>("continueButton"), "Continue");
      label(consent.get<Component>("privacyPolicy"), "Privacy policy");

      var age = B.fill(B.add<AgeGate>(canvas, "AgeGate"));
      B.add<Text>(age.transform, "question").text = "When were you born? Are you a boy or a girl?";
      foreach (var (f, text) in new[] {
        ("left", "<"), ("right", ">"), ("boy", "Boy"), ("girl", "Girl"), ("ok", "OK"), ("privacyPolicy", "Privacy policy")
      }) label(age.get<Component>(f), text);
      // Only the left and right arrows go into elementsToScale.
      age.set("elementsToScale", new[] { age.get<Component>("left").transform, age.get<Component>("right").transform });
      under(age.get<Component>("boy"), age, "boyActive", "boyInactive");
      under(age.get<Component>("girl"), age, "girlActive", "girlInactive");
      under(age.get<Component>("ok"), age, "okActive", "okInactive");
      // The boy and girl choices start with only their inactive look showing; both ok objects keep
      // their active state.
      age.get<GameObject>("boyActive").SetActive(false);
      age.get<GameObject>("girlActive").SetActive(false);

      var slider = B.add<Slider>(canvas, "Slider");
      var status = B.add<Text>(canvas, "Status");
      // Texts and InitStageText are non-public nested types of Loader, so they are found and built
      // through reflection.
      var textsType = typeof(Loader).GetNestedType("Texts", B.NONPUBLIC);
      var stageType = typeof(Loader).GetNestedType("InitStageText", B.NONPUBLIC);
      // Makes one stage text for each InitStageName value, with a space before each capital that
      // follows a lowercase letter and "..." added; a value spelt FooBar gives "Foo Bar...".
      var stages = Enum.GetValues(typeof(InitStageName)).Cast<InitStageName>().Select(s => B.make(stageType,
        ("stage", s), ("text", Regex.Replace(s.ToString(), "(?<=[a-z])(?=[A-Z])", " ") + "...")
      ));
      // mainScene holds only the scene name MAIN, which Scenes.registerAll links to
      // MainScene.build.
      loader
        .set("mainScene", new RuntimeSceneRef { sceneName = MAIN })
        .set("ageGate", age).set("consentGate", consent).set("loaderAudioListener", listener)
        .set("slider", slider).set("status", status)
        .set("texts", B.make(textsType,
          ("stageTexts", B.array(stageType, stages)), ("startInitialization", "Starting..."),
          ("loadingMainScene", "Loading..."), ("loaded", "Ready!")
        ));
      return loader;
    }
  }
}
