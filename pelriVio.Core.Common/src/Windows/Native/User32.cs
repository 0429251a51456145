/*
 * Declares P/Invoke signatures for reading and setting a window's long value in user32.dll, with
 * named constants for callers; SetLastError lets them read the Win32 error through
 * Marshal.GetLastWin32Error.
 */
using System.Runtime.InteropServices;

namespace pelriVio.Core.Common.Windows.Native;

/// <summary>
/// The user32.dll window calls the product makes (Windows only).
/// </summary>
public static class User32
{
    public const int GWL_EXSTYLE = -20;
    public const int WS_EX_CONTEXTHELP = 0x00000400;
    public const int WM_SYSCOMMAND = 0x0112;
    public const int SC_CONTEXTHELP = 0xF180;

    [DllImport("user32.dll", SetLastError = true)]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
}
