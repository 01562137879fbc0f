/*
 * A puzzle piece that the player drags with the left mouse button and drops into its slot. The
 * MonoBehaviour only forwards Unity's drag callbacks through private events. The nested Init
 * subscribes to those events, moves the piece under the pointer, and raises the piece above the
 * others while it is dragged. On release, Init checks whether the piece's position falls inside a
 * square around its slot, measured in the slots container's local space.
 */
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Modules.Puzzle {
  using UnityEngine.EventSystems;
  using UnityEngine.Serialization;

  public class DraggablePuzzlePart : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
    public class Init : IDisposable {
      public readonly DraggablePuzzlePart backing;
      public readonly int x, y;
      public readonly InvisibleUIClickEventsReceiver uiEventsHack;

      private readonly RectTransform rectTransform;
      private readonly RectTransform slotsContainer;
      /// <summary>
      /// A square of side size centred on slotPosition, in slotsContainer local space; for example,
      /// slotPosition (100, 50) with size 20 spans x 90 to 110 and y 40 to 60.
      /// </summary>
      private readonly Rect slotArea;
      private readonly Action onDragStart;
      private readonly Action onDragEnd;
      private Action onSlotted;

      /// <summary>
      /// The renderer order saved when a drag begins, so that a drop outside the slot can put the
      /// piece back in its former layer.
      /// </summary>
      private int startSortingOrder;
      
      public Canvas glow => backing._glowCanvas;

      public Init(
        DraggablePuzzlePart backing, int x, int y, 
        Mesh mesh, Vector2 slotPosition, RectTransform slotsContainer, 
        float size, Action onSlotted, 
        Action onDragStart, Action onDragEnd
      ) {
        this.backing = backing; this.x = x; this.y = y;
        this.slotsContainer = slotsContainer;
        this.onSlotted = onSlotted;
        this.onDragStart = onDragStart;
        this.onDragEnd = onDragEnd;

        backing.gameObject.EnsureComponent<MeshFilter>().mesh = mesh;
        uiEventsHack = backing.gameObject.EnsureComponent<InvisibleUIClickEventsReceiver>();
        rectTransform = (RectTransform) backing.transform;

        slotArea = new Rect(
          slotPosition - Vector2.one * (size / 2f),
          Vector2.one * size
        );

        // Dispose unsubscribes them, so a disposed Init no longer moves or slots the piece.
        backing.onBeginDrag += onBeginDrag;
        backing.onEndDrag += onEndDrag;
        backing.onDrag += onDrag;
      }

      public void setSortingOrder(int sortingOrder) {
        backing._renderer.sortingOrder = sortingOrder;
        // The glow sits one order below the piece, so it draws behind it.
        backing._glowCanvas.sortingOrder = sortingOrder - 1;
      }

      private void onBeginDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          onDragStart();
          startSortingOrder = backing._renderer.sortingOrder;
          // A dragged piece is put at order 2, above slotted pieces, which are left at order 1.
          backing._renderer.sortingOrder = 2;
          backing._glowCanvas.enabled = false;
        }
      }

      private void onEndDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          // Tests the piece's pivot, converted into container space, against slotArea. On a hit,
          // the click receiver is disabled so the piece stops reacting, and the glow stays hidden.
          if (slotArea.Contains(slotsContainer.InverseTransformPoint(rectTransform.position))) {
            onSlotted();
            uiEventsHack.enabled = false;
            backing._renderer.sortingOrder = 1;
          }
          else {
            onDragEnd();
            backing._renderer.sortingOrder = startSortingOrder;
            backing._glowCanvas.enabled = true;
          }
        }
      }

      private void onDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
          var pos = eventData.screenPointToLocalPointInRectangle((RectTransform) rectTransform.parent);
          // The x coordinate is shifted left by half the piece's width, while y follows the
          // pointer directly.
          rectTransform.localPosition = new Vector2(
            pos.x - rectTransform.sizeDelta.x / 2, 
            pos.y
          );
          var containerPos = slotsContainer.InverseTransformPoint(rectTransform.position);
          // Draws from the slot centre to the piece, which helps tune slot sizes in the editor's
          // Scene view.
          Debug.DrawLine(
            slotsContainer.TransformPoint(slotArea.center), 
            slotsContainer.TransformPoint(containerPos)
          );
        }
      }

      public void Dispose() {
        // After this, the piece ignores drags, but setSortingOrder still works.
        onSlotted = null;
        backing.onBeginDrag -= onBeginDrag;
        backing.onEndDrag -= onEndDrag;
        backing.onDrag -= onDrag;
      }
    }
    
    [SerializeField, FormerlySerializedAs("glowCanvas"), UsedImplicitly] private Canvas _glowCanvas;
    public Canvas glowCanvas => _glowCanvas;
    
    [SerializeField, NotNull, UsedImplicitly] private Renderer _renderer;
    public Renderer renderer => _renderer;

    event Action<PointerEventData> onBeginDrag;
    event Action<PointerEventData> onEndDrag;
    event Action<PointerEventData> onDrag;

    /// <summary>
    /// Uses a null-conditional invoke, so drags on a piece without an Init do nothing.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) => onBeginDrag?.Invoke(eventData);
    public void OnEndDrag(PointerEventData eventData) => onEndDrag?.Invoke(eventData);
    public void OnDrag(PointerEventData eventData) => onDrag?.Invoke(eventData);
  }
}
