using System;
using System.Windows;
using System.Windows.Interop;

namespace Dalvofen.Client.Common
{
    internal static class WindowHelper
    {
        public enum DWMWINDOWATTRIBUTE
        {
            /// <summary>
            /// Value 33 is the DWM attribute id for the corner-rounding policy.
            /// </summary>
            DWMWA_WINDOW_CORNER_PREFERENCE = 33 // [set] WINDOW_CORNER_PREFERENCE, Controls the policy that rounds top-level window corners
        }

        // The DWM_WINDOW_CORNER_PREFERENCE enum for DwmSetWindowAttribute's third parameter, which tells the function
        // what value of the enum to set.
        // Copied from dwmapi.h
        public enum DWM_WINDOW_CORNER_PREFERENCE
        {
            DWMWCP_DEFAULT = 0,
            DWMWCP_DONOTROUND = 1,
            DWMWCP_ROUND = 2,
            DWMWCP_ROUNDSMALL = 3
        }


        [System.Runtime.InteropServices.DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        public static void SetNoBorderRadius(this Window window)
        {
            var version = Environment.OSVersion.Version;

            // Build 22000 and later is Windows 11, which rounds window corners. Older builds are
            // left untouched.
            if (version.Build >= 22000)
            {
                (window.Content as FrameworkElement).Margin = new Thickness(1);
                // EnsureHandle creates the HWND before the window is shown, so this works from a
                // constructor.
                IntPtr hWnd = new WindowInteropHelper(window).EnsureHandle();
                var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
                var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_DONOTROUND;
                // The enum is passed by reference as a 4-byte value, so its size is given as
                // sizeof(uint).
                DwmSetWindowAttribute(hWnd, attribute, ref preference, sizeof(uint));
            }
        }
    }
}
