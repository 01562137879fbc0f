/*
 * Spawns dirt prefabs when one of the car's floating parts splashes into something tagged mud, at
 * most once per second.
 */
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.GamePlugins {
    public class ScreenDirt : BaseGamePlugin {
        public float forceThreshold = 1f;
        public GameObject[] dirtPrefabs;

        public override void init(WorldBinding world, PlayScreen playScreen, BaseCar car) {
            // The splash streams of every WaterFloatSimple under the car are merged into one;
            // splashes without the "mud" tag are dropped, and onceEvery keeps several quick mud
            // splashes from spawning more than once a second.
            car.GetComponentsInChildren<WaterFloatSimple>()
               .Select(_ => _.splash)
               .ToArray()
               .joinAll()
               .filter(_ => _.CompareTag("mud"))
               .onceEvery(1.second())
               .subscribe(_ => spawn());
        }

        void spawn() {
            // Instantiates each prefab yielded by random() on dirtPrefabs, with no parent and the
            // prefab's own position.
            foreach (var prefab in dirtPrefabs.random()) {
                Instantiate(prefab);
            }
        }
    }
}
