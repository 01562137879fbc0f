/*
 * Declares a screen type that inherits ItemUnlockScreen's behaviour unchanged.
 */
using Assets.Code.Screens.Unlock;

namespace Assets.Code.Screens
{
    public class NoAdsScreen : ItemUnlockScreen
    {
        
    }
}
