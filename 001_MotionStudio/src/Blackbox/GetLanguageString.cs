/*
 * Callback shape taking a uint id, raw buffer pointer and length, returning int.
 */
using System;

namespace MotionStudio.Blackbox
{
    public delegate int GetLanguageString(uint id, IntPtr buffer, int length);
}
