using System;
using Assets.Code.Screens.Dialog;
using UnityEngine;

namespace Assets.Code {
  /// <summary>Prefabs the init code clones into the main scene.</summary>
  [Serializable]
  public class GamePrefabs {
    public ModalDialog dialogPrefab;
    public RectTransform backButton;
    public RectTransform leaderBoardButton;
    public RectTransform shoppingcartButton;
    public RectTransform settingsButton;
  }
}
