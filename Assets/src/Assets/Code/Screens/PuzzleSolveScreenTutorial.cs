/*
 * Plays a looping drag hint over a puzzle. Creating an Init clones the given piece at half
 * opacity, moves a hand from a start point to the piece while fading it in, drags the hand and
 * clone together to an end point, then fades both out and starts over. The outer MonoBehaviour
 * holds only scene references; Init holds the running animation and the clone. The loop never ends
 * by itself, so finishTutorial must be called to stop it and remove the clone.
 */
using Assets.Code.Modules.Puzzle;
using DG.Tweening;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Components;
using JetBrains.Annotations;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens {
    public class PuzzleSolveScreenTutorial : MonoBehaviour {
        [SerializeField, NotNull] private Transform handTransform;
        [SerializeField, NotNull] private Transform animationStartPoint;
        [SerializeField, NotNull] private Transform animationEndPoint;
        [SerializeField, NotNull] private Image handImage;
        [SerializeField] private Vector3 handOffsetFromPuzzle;

        public class Init {
            private readonly PuzzleSolveScreenTutorial backing;
            private readonly Sequence animationSequence;
            private readonly DraggablePuzzlePart clone;
            private const float HAND_TO_PUZZLE_TIME = 1f;
            private const float FADE_TIME = .5f;
            private const float DRAG_TIME = 1f;

            public Init(PuzzleSolveScreenTutorial backing, DraggablePuzzlePart puzzlePiece) {
                this.backing = backing;
                // The clone is made before the sequences are built, because the drag and fade
                // stages target its transform and material.
                clone = clonePuzzlePiece(puzzlePiece);
                // The hand starts fully transparent so the first stage fades it in from 0 to 1.
                backing.handImage.applyAlpha(0);
                
                backing.handTransform.position = backing.animationStartPoint.position;
                backing.handTransform.gameObject.SetActive(true);
                
                // Join runs the fade alongside the move: the hand reaches the piece, plus
                // handOffsetFromPuzzle, after 1s and is fully opaque after 0.5s.
                var puzzlePieceStartingSequence = DOTween.Sequence()
                .Append(
                    backing.handTransform.DOMove (
                        puzzlePiece.transform.position + backing.handOffsetFromPuzzle, HAND_TO_PUZZLE_TIME, false
                    )
                )
                .Join(
                    backing.handImage.DOFade (1, FADE_TIME)
                )
                .SetEase (Ease.InSine)
                .Pause();
                
                // The hand keeps the same offset from the clone as both move together, so it looks
                // like it is carrying the piece.
                var puzzlePieceEndingSequence = DOTween.Sequence()
                .Append(
                    backing.handTransform.DOMove(
                        backing.animationEndPoint.position + backing.handOffsetFromPuzzle, DRAG_TIME, false
                    )
                )
                .Join(
                    clone.transform.DOMove (
                        backing.animationEndPoint.position, DRAG_TIME, false
                    )
                )
                .SetEase (Ease.Linear)
                .Pause();

                var puzzlePieceFadeOutSequence = DOTween.Sequence()
                .Append(
                    backing.handImage.DOFade (0, FADE_TIME)
                )
                .Join(
                    clone.renderer.material.DOFade (0, FADE_TIME)
                )
                .Pause();
                
                // The stages play one after another, so one cycle lasts 1 + 1 + 0.5 = 2.5 seconds,
                // and -1 repeats it forever.
                animationSequence = DOTween.Sequence()
                .Append(puzzlePieceStartingSequence)
                .Append(puzzlePieceEndingSequence)
                .Append(puzzlePieceFadeOutSequence)
                .SetLoops(-1, LoopType.Restart);
                
                animationSequence.Play();
            }

            public void finishTutorial() {
                Destroy(clone.gameObject);
                backing.handTransform.gameObject.SetActive(false);
                // Kill(false) stops the tweens where they are rather than jumping them to their
                // end values.
                animationSequence.Kill(false);
            }

            /// <summary>
            /// Only the alpha of the material's color changes; the RGB values stay as they were.
            /// </summary>
            private void applyAlpha(Renderer renderer, float alpha) {
                var color  = renderer.material.color;
                color = color.withAlpha(alpha);
                renderer.material.color = color;
            }

            private DraggablePuzzlePart clonePuzzlePiece(DraggablePuzzlePart puzzlePiece) {
                var pieceClone = Instantiate(puzzlePiece);
                pieceClone.glowCanvas.gameObject.SetActive(false);
                // F.opt wraps a component that may be missing, so the loop runs once when the
                // receiver is present and not at all when it is absent.
                foreach (var clickEventReceiver in 
                    F.opt(pieceClone.gameObject.GetComponent<InvisibleUIClickEventsReceiver>())
                ) {
                    // Turning off raycastTarget stops the copy from catching clicks meant for the
                    // real piece.
                    clickEventReceiver.raycastTarget = false;
                }
                // The clone is reparented under the hand's parent, and its position is then set
                // back to the original piece's world position.
                pieceClone.transform.SetParent(backing.handTransform.transform.parent, false);
                pieceClone.transform.position = puzzlePiece.transform.position;
                applyAlpha(pieceClone.renderer, .5f);
                return pieceClone;
            }
        }
    }
}
