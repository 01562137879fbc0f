// Stand-in for OnePF OpenIAB (OnePF.OpenIAB_Android): the Android store names, as OpenIAB's
// Java side names them.
namespace OnePF {
  public static class OpenIAB_Android {
    public const string STORE_GOOGLE = "com.google.play";
    public const string STORE_AMAZON = "com.amazon.apps";
  }
}
