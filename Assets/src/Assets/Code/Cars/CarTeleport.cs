/*
 * Moves the rigidbody of any Body-layer collider that enters this trigger to the target's
 * position; colliders without an attached rigidbody are ignored.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using Assets.Code.Screens;
using JetBrains.Annotations;

namespace Assets.Code.Cars {
  class CarTeleport : MonoBehaviour, IMB_OnTriggerEnter2D {
    public Transform target;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (collision.gameObject.layer == (int) SRLayers.Body) {
        var rigidBody = collision.attachedRigidbody;
        if (!rigidBody) return;

        rigidBody.gameObject.transform.position = target.position;
      }
    }
  }
}
