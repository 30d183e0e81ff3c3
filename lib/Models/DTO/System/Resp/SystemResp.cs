/*
 * Declares the user32 SwitchToThisWindow call, which brings the given window to the foreground.
 */
using System;
using System.Runtime.InteropServices;

namespace SelneTro.Models.DTO.System.Resp
{
    public static class UnsafeMethodNative
    {
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}
