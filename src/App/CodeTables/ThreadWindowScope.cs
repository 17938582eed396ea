using System;

namespace App.CodeTables
{
    /// <summary>
    /// Each member carries the matching NativeMethods hook id, so a value can be passed straight to
    /// SetWindowsHookEx.
    /// </summary>
    public enum LevelCode
    {
        JournalRecord = NativeMethods.HookJournalRecord,
        JournalPlayback = NativeMethods.HookJournalPlayback,
        Keyboard = NativeMethods.HookKeyboard,
        GetMessage = NativeMethods.HookGetMessage,
        CallWndProc = NativeMethods.HookCallWndProc,
        Cbt = NativeMethods.HookCbt
    }

    /// <summary>
    ///     Hooks the current thread so that each window it activates is handed to the callback, until removed.
    /// </summary>
    public class ThreadWindowScope
    {
        /// <summary>
        /// For this CBT code wParam holds the handle of the window being activated.
        /// </summary>
        private const int HcbtActivate = 5;
        private readonly Action<IntPtr> _callback;
        /// <summary>
        /// Held in a field so the delegate is not collected while the native hook still points at
        /// it.
        /// </summary>
        private readonly NativeMethods.HookProc _hookProc;
        private nint _hook;

        public ThreadWindowScope(IntPtr module, Action<IntPtr> callback)
        {
            _callback = callback;
            _hookProc = OnHook;
            // Thread hook: only windows activated on the thread that created this object reach the
            // callback.
            _hook = NativeMethods.SetWindowsHookEx(LevelCode.Cbt, _hookProc, module, NativeMethods.GetCurrentThreadId());
        }

        private nint OnHook(int code, nint wParam, nint lParam)
        {
            if (code == HcbtActivate) _callback(wParam);
            // Passed down the chain so other hooks on the thread still see every event.
            return NativeMethods.CallNextHookEx(_hook, code, wParam, lParam);
        }

        public void Unhook()
        {
            // Zero marks the hook as already removed, so repeated calls are harmless.
            if (_hook == 0) return;
            NativeMethods.UnhookWindowsHookEx(_hook);
            _hook = 0;
        }
    }
}
