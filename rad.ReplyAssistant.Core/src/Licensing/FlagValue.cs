/*
 * Wraps one boolean fixed at construction and exposes it read-only through Value.
 */
namespace Licensing
{
    class FlagValue : FlagBase
    {
        private readonly bool _value;

        internal FlagValue(bool enable)
        {
            _value = enable;
        }

        internal bool Value
        {
            get { return _value; }
        }
    }
}
