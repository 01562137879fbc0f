/*
 * Gives the object's Rigidbody2D a one-off random push and spin each time it is enabled, with each
 * axis and the torque drawn between the From and To values.
 */
using UnityEngine;

public class RandomForceOnEnable : MonoBehaviour {
    public Vector2 movementFrom;
    public Vector2 movementTo;
    public float torqueFrom;
    public float torqueTo;
    private Rigidbody2D rBody;

    private void Awake() {
        rBody = gameObject.GetComponent<Rigidbody2D>();
    }

    private void OnEnable() {
        // Awake caches the body, so without one enabling does nothing.
        if (rBody != null) {
            Vector2 movement = new Vector2(Random.Range(movementFrom.x, movementTo.x), Random.Range(movementFrom.y, movementTo.y));
            float torque = Random.Range(torqueFrom, torqueTo);

            rBody.AddForce(movement, ForceMode2D.Impulse);
            // A zero roll skips the torque call.
            if (torque != 0) rBody.AddTorque(torque, ForceMode2D.Impulse);
        }
    }
}
