using System;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.unity_serialization {
  /// <summary>An Option the engine can serialize: a set flag and the value, filled in the inspector.</summary>
  [Serializable]
  public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public Option<A> value => _isSome ? _value.some() : Option<A>.None;

    public static implicit operator Option<A>(UnityOption<A> o) => o == null ? Option<A>.None : o.value;

    public override string ToString() => $"{nameof(UnityOption<A>)}({value})";
  }

  [Serializable] public class UnityOptionGameObject : UnityOption<GameObject> {}
  [Serializable] public class UnityOptionFloat : UnityOption<float> {}
}
