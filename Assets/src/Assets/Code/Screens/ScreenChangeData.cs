/*
 * Immutable pair of a screen and the intent used to switch to it, compared by value on both
 * fields.
 */
namespace Assets.Code.Screens
{
    public struct ScreenChangeData : System.IEquatable<ScreenChangeData>
    {
        public readonly Screen screen;
        public readonly IScreenChangeIntent intent;

        public ScreenChangeData(Screen screen, IScreenChangeIntent intent)
        {
            this.screen = screen;
            this.intent = intent;
        }

        public override string ToString()
        {
            return $"{nameof(ScreenChangeData)}[{screen}, {intent}]";
        }

        public bool Equals(ScreenChangeData other)
        {
            // The static object.Equals treats two nulls as equal and otherwise calls the field's
            // own Equals.
            return Equals(screen, other.screen) && Equals(intent, other.intent);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is ScreenChangeData && Equals((ScreenChangeData) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields count as 0. The screen hash is multiplied by 397 and XORed with the
                // intent hash, and unchecked lets the multiplication wrap on overflow.
                return ((screen != null ? screen.GetHashCode() : 0)*397) ^ (intent != null ? intent.GetHashCode() : 0);
            }
        }

        public static bool operator ==(ScreenChangeData left, ScreenChangeData right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ScreenChangeData left, ScreenChangeData right)
        {
            return !left.Equals(right);
        }
    }
}
