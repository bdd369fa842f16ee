using System;
using GTA.Native;
using SharpDX.DirectInput;

namespace SimpleUI
{
    /// <summary>
    /// Input stuff
    /// </summary>
    internal static class UIInput
    {
        /// <summary>
        /// Checks last time for input error
        /// </summary>
        internal static DateTime InputTimer;
		
        /// <summary>
        /// Stores the input wait time
        /// </summary>
        internal static int InputWait = 180;
    }
}
