/*
 * Kinds of game integration, declared as bit flags.
 */
using System;

namespace DordaNo.Logic.Games
{
    [Flags]
    public enum IntegrationType
    {
        Flash = 0,
        WebGl = 1,
        Standalone = 2
    }
}
