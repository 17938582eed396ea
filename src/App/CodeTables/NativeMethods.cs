/*
 * Win32 declarations from kernel32 and user32 for hooks, window subclassing, message sending,
 * reading window text and class names, and finding or enumerating windows, plus the constants and
 * callback delegate types these calls take. GetControlText is the only method with a body; it
 * combines three of the imports to read a dialog control's text through its parent window.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace App.CodeTables
{
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetLastError();

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// The delegate passed as lpfn must stay referenced for as long as the hook is installed,
        /// because native code keeps only a function pointer and the garbage collector may
        /// otherwise collect the delegate.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern nint SetWindowsHookEx(LevelCode idHook, HookProc lpfn, nint hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        public static extern nint UnhookWindowsHookEx(nint hhk);

        /// <summary>
        /// A hook procedure passes each event on through this call so later hooks in the chain
        /// still receive it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern nint CallNextHookEx(nint hhk, int nCode, nint wParam, nint lParam);

        [DllImport("user32.dll")]
        public static extern nint SetWindowLong(nint hWnd, int nIndex, nint dwNewLong);

        [DllImport("user32.dll")]
        public static extern nint CallWindowProc(nint lpPrevWndFunc, nint hWnd, uint msg, nint wParam, nint lParam);

        [DllImport("user32.dll")]
        public static extern nint DefDlgProc(nint hDlg, uint uMsg, nint wParam, nint lParam);

        [DllImport("user32.dll")]
        public static extern nint GetWindowTextLength(nint hWnd);

        [DllImport("user32.dll")]
        public static extern int EndDialog(nint hDlg, nint nResult);

        [DllImport("user32.dll")]
        public static extern int SetWindowText(nint hWnd, string? lpString);

        /// <summary>
        /// Text is marshalled as Unicode into the StringBuilder; count is the most characters
        /// copied, including the terminating null, so it should not exceed the builder's capacity.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(nint hWnd, StringBuilder text, int count);

        [DllImport("user32.dll")]
        public static extern int InternalGetWindowText(nint hWnd, StringBuilder pString, int cch);

        [DllImport("user32.dll")]
        public static extern void GetClassName(nint h, StringBuilder s, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern int FindWindow(string? lpClassName, string? lpWindowName);

        [DllImport("user32.dll")]
        public static extern int FindWindowEx(nint parent, nint next, string classname, string caption);

        [DllImport("user32.dll")]
        public static extern int GetWindow(nint hWnd, int wCmd);

        [DllImport("user32.dll")]
        public static extern int SendMessage(nint h, uint msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern int PostMessage(nint h, uint msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern int SetActiveWindow(nint h);

        [DllImport("user32.dll")]
        public static extern int EnumWindows(WindowEnumProc lpEnumFunc, int lParam);

        [DllImport("user32.dll")]
        public static extern int EnumChildWindows(nint hWndParent, WindowEnumProc lpEnumFunc, int lParam);

        /// <summary>
        /// This overload differs from the one above only in its callback, which receives lParam by
        /// reference.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int EnumChildWindows(nint hWndParent, ChildEnumProc lpEnumFunc, int lParam);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(nint hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool EnumThreadWindows(uint dwThreadId, WindowEnumProc launchProcess, int lParam);

        [DllImport("user32.dll")]
        public static extern nint GetDlgItem(nint hDlg, int nIDDlgItem);

        [DllImport("user32.dll")]
        public static extern nint GetParent(nint hWnd);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(nint hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern nint SendDlgItemMessage(nint hDlg, int hDlgItem, int Msg, int wParam,
            StringBuilder? lParam);

        /// <summary>
        /// Asks the parent dialog for the text instead of the control itself: the control's ID
        /// comes from GetWindowLong with GwlId, and the text request goes to the parent through
        /// SendDlgItemMessage with that ID.
        /// </summary>
        public static string GetControlText(nint h)
        {
            int controlId = GetWindowLong(h, GwlId);

            nint parent = GetParent(h);

            // The capacity of 128 matches the limit sent with the message, so at most 127
            // characters plus the terminating null come back and longer text is cut off.
            StringBuilder text = new StringBuilder(128);

            SendDlgItemMessage(parent, controlId, WmGetText, 128, text);

            return text.ToString();
        }

        /// <summary>
        /// Hook type codes for SetWindowsHookEx; HookCbtDefault carries the same value as HookCbt.
        /// </summary>
        public const int HookJournalRecord = 0;

        public const int HookJournalPlayback = 1;

        public const int HookKeyboard = 2;

        public const int HookGetMessage = 3;

        public const int HookCallWndProc = 4;

        public const int HookCbt = 5;

        public const int HookCbtDefault = 5;

        /// <summary>
        /// Index for GetWindowLong that yields a child window's control ID, as GetControlText uses
        /// it.
        /// </summary>
        public const int GwlId = -12;

        /// <summary>
        /// Message code that asks a window for its text; GetControlText sends it with the buffer
        /// size as wParam.
        /// </summary>
        public const int WmGetText = 13;

        public const uint WmClose = 0x10;

        public delegate bool WindowEnumProc(nint hwnd, int lParam);

        public delegate bool ChildEnumProc(nint hwnd, ref nint lParam);

        public struct WindowInfo
        {
            public nint WindowHandle;

            public nint ParentHandle;

            public int Flags;

            public nint ThreadId;
        }

        /// <summary>
        /// Hook callback signature for SetWindowsHookEx; its three arguments match the last three
        /// of CallNextHookEx.
        /// </summary>
        public delegate nint HookProc(int code, nint wParam, nint lParam);

        /// <summary>
        /// Window procedure signature whose arguments match the last four of CallWindowProc.
        /// </summary>
        public delegate nint WindowProc(nint hWnd, uint msg, nint wParam, nint lParam);
    }
}
