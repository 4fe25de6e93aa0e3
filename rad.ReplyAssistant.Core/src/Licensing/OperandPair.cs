/*
 * Holds two FlagValue operands, checked once at construction and then exposed read-only.
 */
using System;

namespace Licensing
{
    sealed class OperandPair
    {
        private readonly FlagValue _enable;
        private readonly FlagValue _disable;

        /// <summary>
        /// Requires enable to carry false and disable to carry true, else ArgumentException; a null
        /// argument throws NullReferenceException when its Value is read.
        /// </summary>
        internal OperandPair(FlagValue enable, FlagValue disable)
        {
            if (enable.Value)
                throw new ArgumentException(StringTable.ReadString(115184), StringTable.ReadString(115227));

            if (!disable.Value)
                throw new ArgumentException(StringTable.ReadString(115258), StringTable.ReadString(115303));

            _enable = enable;
            _disable = disable;
        }

        internal FlagValue Enable
        {
            get { return _enable; }
        }

        internal FlagValue Disable
        {
            get { return _disable; }
        }
    }
}
