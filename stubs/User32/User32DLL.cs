// Stand-in for the Windows user32.dll calls the viewer makes to hide its window. The engine
// stand-in opens no window, so FindWindow finds none and ShowWindow changes nothing.
using System;

public static class User32DLL
{
    public static IntPtr FindWindow(string className, string windowName)
    {
        return IntPtr.Zero;
    }

    public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
    {
        return false;
    }
}
