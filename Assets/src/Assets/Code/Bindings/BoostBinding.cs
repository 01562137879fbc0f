/*
 * Plain holder of Inspector-assigned scene references for one boost entry: its texts, icon slots,
 * hand position, price container, plus icons, unlocked object and levels block bar. It has no
 * behavior of its own.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code.Bindings {
  public class BoostBinding : MonoBehaviour {
    [NotNull] public Text lockedText;
    [NotNull] public Text boostName;
    [NotNull] public Text priceText;
    [NotNull] public Transform levelsHorizontalList;
    [NotNull] public Canvas canvas;
    [NotNull] public Transform iconSpace;
    [NotNull] public Transform handPosition;

    [SerializeField, NotNull] private Transform _priceTextContainer;
    public Transform priceTextContainer => _priceTextContainer;

    /// <summary>
    /// Keeps references serialized under the name plusIco after the rename.
    /// </summary>
    [FormerlySerializedAs("plusIco"), NotNull] public Transform plusIconInactive;
    [NotNull] public Transform plusIconActive;

    [NotNull] public GameObject unlockedGO;

    [NotNull] public modules.legacy_block_bar.BlockBar levels;
  }
}
