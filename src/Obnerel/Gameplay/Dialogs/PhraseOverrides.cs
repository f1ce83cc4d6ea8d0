/*
 * Bit flags marking overridden phrase settings; combine with OR, e.g. FOV | Volume = 5.
 */
using System;

namespace Obnerel.Gameplay.Dialogs
{
    [Flags]
    public enum PhraseOverrides : byte
    {
        None = 0,
        FOV = 1,
        Pitch = 2,
        Volume = 4,
        Speed = 8,
        Camera = 16
    }
}
