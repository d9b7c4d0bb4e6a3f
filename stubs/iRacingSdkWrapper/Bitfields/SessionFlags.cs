// Stand-in for the iRacing SDK wrapper: the session flag bits that BrakeBiasHelper tests, at the simulator's values.
using System;

namespace iRacingSdkWrapper.Bitfields
{
    [Flags]
    public enum SessionFlags
    {
        Checkered = 0x1,
        White = 0x2,
        Green = 0x4,
        Yellow = 0x8,
        Blue = 0x20,
        YellowWaving = 0x100,
        Caution = 0x4000,
        Black = 0x10000,
        Disqualify = 0x20000,
        Repair = 0x100000
    }

    public static class SessionFlagsExtensions
    {
        /// <summary>
        /// Whether the flag's bit is set.
        /// </summary>
        public static bool Contains(this SessionFlags flags, SessionFlags flag)
        {
            return (flags & flag) == flag;
        }
    }
}
