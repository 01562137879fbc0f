/*
 * Function (Fn, result type last) and action (Act) delegates of zero to two arguments.
 */
namespace com.beltelor.LORVARELLib.Functional {
  public delegate A Fn<out A>();
  public delegate B Fn<in A, out B>(A a);
  public delegate C Fn<in A, in B, out C>(A a, B b);

  public delegate void Act();
  public delegate void Act<in A>(A a);
  public delegate void Act<in A, in B>(A a, B b);
}
