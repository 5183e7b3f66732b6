using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace NormeRex.Desktop.Analysis
{
    /// <summary>
    /// Keeps a Win32 dialog (a file dialog) centred on the window that opened it: while the manager is in scope, the
    /// next window this thread activates is moved to the centre of the owner (the file path resolver, the launch).
    /// </summary>
    public sealed class Win32DialogManager : IDisposable
    {
        private const int WH_CBT = 5;
        private const int HCBT_ACTIVATE = 5;

        private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        private readonly IntPtr owner;
        private readonly HookProc hookProc;
        private IntPtr hook;

        private Win32DialogManager(IntPtr owner)
        {
            this.owner = owner;
            // The delegate is kept in a field so that it lives as long as the hook.
            hookProc = OnHook;
            hook = SetWindowsHookEx(WH_CBT, hookProc, IntPtr.Zero, GetCurrentThreadId());
        }

        /// <summary>
        /// Centres the next dialog shown on this thread on the owner, until disposed.
        /// </summary>
        public static Win32DialogManager SetDialogCentered(Window owner)
        {
            return new Win32DialogManager(new WindowInteropHelper(owner).Handle);
        }

        private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code == HCBT_ACTIVATE)
            {
                // The first activated window is the dialog: it is centred once, and the hook removed.
                if (GetWindowRect(owner, out var ownerRect) && GetWindowRect(wParam, out var dialogRect))
                {
                    var width = dialogRect.Right - dialogRect.Left;
                    var height = dialogRect.Bottom - dialogRect.Top;
                    var x = ownerRect.Left + (ownerRect.Right - ownerRect.Left - width) / 2;
                    var y = ownerRect.Top + (ownerRect.Bottom - ownerRect.Top - height) / 2;
                    MoveWindow(wParam, x, y, width, height, false);
                }

                var next = CallNextHookEx(hook, code, wParam, lParam);
                Dispose();
                return next;
            }

            return CallNextHookEx(hook, code, wParam, lParam);
        }

        public void Dispose()
        {
            if (hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
            }
        }
    }
}
