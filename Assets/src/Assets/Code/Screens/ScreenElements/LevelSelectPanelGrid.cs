/*
 * Builds a paged level picker. init clones the grid template into the carousel once per page and
 * fills each page with level button clones. It then connects the optional previous/next buttons
 * and pagination bar to the carousel. Pagination clicks pass a 1-based page number, which is
 * turned back into the carousel's 0-based index. The carousel's page stream feeds back into the
 * bar so it marks the current page, and page spacing is recomputed from the panel width whenever
 * its rect changes.
 */
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using ItemUnlockScreen = Assets.Code.Screens.Unlock.ItemUnlockScreen;
using Unit = com.beltelor.LORVARELLib.Functional.Unit;


namespace Assets.Code.Screens.ScreenElements {
  public class LevelSelectPanelGrid : LevelSelectPanelBase, IScreenElement {
    [SerializeField] GameObject grid;
    [SerializeField] LevelButton button;
    [SerializeField, AdvancedInspector.Group("Optional")] GameObject prevPage, nextPage;
    [SerializeField, AdvancedInspector.Group("Optional")] Assets.modules.legacy_block_bar.BlockBar pagination;
    [SerializeField] private Carousel carousel;
    [SerializeField] private int levelsPerScreen = 12;
    [SerializeField] int carouselOffset;
    [SerializeField] int carouselMinDistance;

    /// <summary>
    /// Counts every element in the carousel, which after init includes each page init added.
    /// </summary>
    int totalPages {
      get { return this.carousel.elements.Count; }
    }

    /// <summary>
    /// Lays the world's levels out levelsPerScreen to a page: a grid clone per page in the
    /// carousel and a button clone per level in it, in level order, so that
    /// LevelSelectPanelBase.init takes them as the level buttons.
    /// </summary>
    protected override void init() {
      GameObject page = null;
      for (var i = 0; i < world.binding.levels.Length; i++) {
        // A new page starts at every multiple of levelsPerScreen: with 30 levels and 12 per page,
        // pages begin at i = 0, 12 and 24, giving three pages holding 12, 12 and 6 buttons.
        if (i % levelsPerScreen == 0) {
          page = Instantiate(grid);
          page.SetActive(true);
          page.transform.SetParent(carousel.transform, false);
          carousel.elements.Add((CarouselGameObject) page);
        }
        var levelButton = Instantiate(button);
        // Button names are 1-based, so level index 0 is named "Level1".
        levelButton.name = "Level" + (i + 1);
        levelButton.gameObject.SetActive(true);
        levelButton.transform.SetParent(page.transform, false);
      }
      carousel.setPageInstantly(0);
      if (prevPage) prevPage.uiClick().subscribe(onPrevPageClicked);
      if (nextPage) nextPage.uiClick().subscribe(onNextPageClicked);
      if (pagination) {
        pagination.maxActions = totalPages;
        pagination.withEachIndAndElement((index, element) =>
          element.gameObject.uiClick().subscribe(_ => onPageNumberSelected(index + 1))
        );
        carousel.page.subscribeWhileAlive(gameObject, onPageChanged);
      }
    }

    protected override void OnRectTransformDimensionsChange() {
      var trans = (RectTransform) transform;
      // Pages sit half the panel width plus carouselOffset apart, but never closer than
      // carouselMinDistance: a width of 800 with an offset of 100 gives 500, which is raised to
      // 600 if the minimum is 600.
      carousel.SpaceBetweenSelectedAndAdjacentPages = carousel.SpaceBetweenOtherPages =
        Mathf.Max(carouselMinDistance, trans.rect.width / 2 + carouselOffset);
    }

    void onPrevPageClicked(Unit unit) {
      this.carousel.prevPage();
    }


    void onNextPageClicked(Unit unit) {
      this.carousel.nextPage();
    }

    void onPageNumberSelected(int number) {
      this.carousel.setPageAnimated(number - 1);
    }

    void onPageChanged(int index) {
      // Lights as many bar segments as the 1-based page number, so page index 0 shows one active
      // segment.
      this.pagination.activeActions = index + 1;
    }
  }
}
