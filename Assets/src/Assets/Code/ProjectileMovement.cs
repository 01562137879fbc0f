/*
 * Each frame turns the projectile image to face its rigidbody's velocity, corrected by a -90° yaw;
 * a rotation set through changeImageRotation lasts only until the next Update.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Assets.Code {
public class ProjectileMovement : MonoBehaviour, IMB_Update
{
    [SerializeField] Transform projectileImage;
    public Rigidbody2D body;

    public void Update()
    {
        projectileImage.rotation = Quaternion.LookRotation(body.velocity) * Quaternion.Euler(0, -90f, 0);
    }

    public void changeImageRotation(Quaternion rotation)
    {
        projectileImage.rotation = rotation;
    }
}
}
