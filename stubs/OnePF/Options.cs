// Stand-in for OnePF OpenIAB (OnePF.Options, OptionsVerifyMode, SearchStrategy): the settings
// OpenIAB.init takes; the stand-in store reads the preferred store names for its log.
using System.Collections.Generic;

namespace OnePF {
  public class Options {
    public string[] prefferedStoreNames = new string[0];
    public string[] availableStoreNames = new string[0];
    public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    public OptionsVerifyMode verifyMode;
    public SearchStrategy storeSearchStrategy;
  }

  public enum OptionsVerifyMode {
    VERIFY_EVERYTHING = 0
  }

  public enum SearchStrategy {
    INSTALLER_THEN_BEST_FIT = 2
  }
}
