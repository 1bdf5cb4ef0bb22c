/*
 * Imports user32's RegisterWindowMessage, which maps a string to a system-wide message id.
 */
using System.Runtime.InteropServices;

namespace General
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint RegisterWindowMessage(string lpString);
    }
}
