/*
 * Shows a car carousel that lets the player start only with cars the world reports as unlocked.
 * init clones the button template once per world car into the carousel, hides the template, and
 * wires the play, center, prev and next buttons. Each page change calls refresh, which toggles the
 * arrows and the lock display and fills four stat sliders scaled against every car.
 * CarSelectScreenBase holds the carClick stream that both car screens push selections on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Bindings;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class CarSelectScreenAdvanced : CarSelectScreenBase {
    [SerializeField] CarButton button;
    [SerializeField] UIClickForwarder nextButton;
    [SerializeField] UIClickForwarder prevButton;
    [SerializeField] UIClickForwarder centerButton;
    [SerializeField] GameObject playButton;
    [SerializeField] GameObject locked;
    [SerializeField] Text requiredStars;
    [SerializeField] Slider stat1;
    [SerializeField] Slider stat2;
    [SerializeField] Slider stat3;
    [SerializeField] Slider stat4;
    [SerializeField] Carousel carousel;

    IList<CarsSkinModel> cars;

    int itemCount => cars.Count;

    protected override void init() {
      cars = world.carsSkinModels;
      foreach (var car in cars) {
        var button = Instantiate(this.button);
        button.transform.SetParent(carousel.transform, false);
        // Each clone moves to the front of the sibling order, while elements are appended in cars
        // order.
        button.transform.SetAsFirstSibling();
        button.setCar(car.prefab);
        button.GetComponent<Image>().sprite = car.prefab.GetComponent<CarAdvancedStats>().buttonImage;
        carousel.elements.Add((CarouselGameObject) button.gameObject);
      }
      this.button.gameObject.SetActive(false);

      playButton.uiClick().subscribe(_ => carSelected());
      centerButton.onClick.subscribe(_ => carSelected());
      prevButton.onClick.subscribe(_ => carousel.prevPage());
      nextButton.onClick.subscribe(_ => carousel.nextPage());
      carousel.page.subscribe(refresh);
    }

    void carSelected() {
      // Locked cars are ignored here, so carClick only carries cars the world reports as unlocked.
      var car = cars[carousel.page.value];
      if (world.isCarUnlocked(car.prefab)) {
        _carClick.push(car);
      }
    }

    void refresh(int selectedIndex) {
      // Clamped so an out-of-range page still maps to a car. The arrows hide at the first and last
      // car.
      selectedIndex = Mathf.Clamp(selectedIndex, 0, itemCount - 1);
      prevButton.gameObject.SetActive(selectedIndex > 0);
      nextButton.gameObject.SetActive(selectedIndex < itemCount - 1);

      var model = cars[selectedIndex];
      var isCarUnlocked = world.isCarUnlocked(model.prefab);
      playButton.SetActive(isCarUnlocked);
      locked.SetActive(!isCarUnlocked);
      requiredStars.gameObject.SetActive(!isCarUnlocked);
      requiredStars.text = $"{world.totalStars.value}/{world.carRequiredStars(model.prefab)}";

      setSlider(stat1, model.prefab, st => st.acceleration);
      setSlider(stat2, model.prefab, st => st.maxSpeed);
      setSlider(stat3, model.prefab, st => st.tilt);
      setSlider(stat4, model.prefab, st => st.wheelsFriction);
    }

    /// <summary>
    /// Scales one stat against all cars, so the lowest maps to 0.1 and the highest to 1; for
    /// example, values 2, 5 and 8 give 0.1, 0.55 and 1. If all cars share a value, InverseLerp
    /// returns 0 and the slider sits at 0.1.
    /// </summary>
    void setSlider(Slider slider, CarSprites currentCar, Func<CarAdvancedStats, float> getParameter) {
      var allStats = cars.Select(car => car.prefab.GetComponent<CarAdvancedStats>()).ToList();
      var max = allStats.Max(getParameter);
      var min = allStats.Min<CarAdvancedStats>(getParameter);
      var value = getParameter(currentCar.GetComponent<CarAdvancedStats>());
      slider.value = Mathf.Lerp(0.1f, 1, Mathf.InverseLerp(min, max, value));
    }
  }

  public abstract class CarSelectScreenBase : ForwardedScreen {
    protected readonly Subject<CarsSkinModel> _carClick = new Subject<CarsSkinModel>();
    public Observable<CarsSkinModel> carClick => _carClick;
  }
}
