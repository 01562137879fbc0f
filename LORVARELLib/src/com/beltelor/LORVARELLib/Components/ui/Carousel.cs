using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Components.Swiping;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.ui {
  /// <summary>
  /// Lays its elements out in a row, the selected page at the carousel's local origin: the pages
  /// next to it SpaceBetweenSelectedAndAdjacentPages away, each further page
  /// SpaceBetweenOtherPages beyond that. Changing the page slides the row over at pagesPerSecond
  /// (unscaled time) and reports movementComplete when it arrives. Pages stop at both ends.
  /// </summary>
  public class Carousel : MonoBehaviour, IMB_Update {
    public float SpaceBetweenSelectedAndAdjacentPages = 300, SpaceBetweenOtherPages = 300;
    [SerializeField] float pagesPerSecond = 4;

    public readonly List<CarouselGameObject> elements = new List<CarouselGameObject>();

    readonly IRxRef<int> _page = RxRef.a(0);
    public IRxVal<int> page => _page;

    readonly Subject<Unit> _movementComplete = new Subject<Unit>();
    public IObservable<Unit> movementComplete => _movementComplete;

    // The page the row shows right now; between two pages while it slides.
    float position;

    public void nextPage() => setPageAnimated(_page.value + 1);
    public void prevPage() => setPageAnimated(_page.value - 1);

    public void setPageAnimated(int index) => _page.value = clampPage(index);

    public void setPageInstantly(int index) {
      _page.value = clampPage(index);
      position = _page.value;
      layOut();
    }

    /// <summary>A swipe to the left brings the next page in, a swipe to the right the previous.</summary>
    public void handleCarouselSwipe(SwipeDirection direction) {
      if (direction == SwipeDirection.Left) nextPage();
      else prevPage();
    }

    public void Update() {
      var moving = position != _page.value;
      position = Mathf.MoveTowards(position, _page.value, pagesPerSecond * Time.unscaledDeltaTime);
      // Laid out every frame, so elements added since the last frame take their places too.
      layOut();
      if (moving && position == _page.value) _movementComplete.push(F.unit);
    }

    int clampPage(int index) => Mathf.Clamp(index, 0, Mathf.Max(elements.Count - 1, 0));

    void layOut() {
      for (var i = 0; i < elements.Count; i++)
        elements[i].gameObject.transform.localPosition = new Vector3(xFor(i - position), 0, 0);
    }

    float xFor(float pagesAway) {
      var away = Mathf.Abs(pagesAway);
      var x =
        Mathf.Min(away, 1) * SpaceBetweenSelectedAndAdjacentPages
        + Mathf.Max(away - 1, 0) * SpaceBetweenOtherPages;
      return pagesAway < 0 ? -x : x;
    }
  }

  /// <summary>A page of a Carousel: the GameObject it moves.</summary>
  public class CarouselGameObject {
    public readonly GameObject gameObject;

    public CarouselGameObject(GameObject gameObject) { this.gameObject = gameObject; }

    public static explicit operator CarouselGameObject(GameObject gameObject) => new CarouselGameObject(gameObject);
  }
}
