using UnityEngine;

// Unity calls its message methods by name. A MonoBehaviour that implements one of these
// interfaces declares the message as a public method, so the compiler checks its name and
// signature.
namespace com.beltelor.LORVARELLib.Components.Interfaces {
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_Update { void Update(); }
  public interface IMB_FixedUpdate { void FixedUpdate(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_OnDisable { void OnDisable(); }
  public interface IMB_OnValidate { void OnValidate(); }
  public interface IMB_OnTriggerEnter2D { void OnTriggerEnter2D(Collider2D collision); }
}
