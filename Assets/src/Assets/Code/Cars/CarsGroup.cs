/*
 * A ScriptableObject asset, creatable from the editor asset menu, holding a list of CarSprites.
 */
using AdvancedInspector;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Code.Cars {
  [CreateAssetMenu(menuName = "Cars Group")]
  [AdvancedInspector(true)]
  public class CarsGroup : ScriptableObject {
      public List<CarSprites> carList;
  }
}
