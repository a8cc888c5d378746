/*
 * Declares user32 imports for finding and restyling windows, querying monitors, showing message
 * boxes, setting cursors and reading or synthesizing key state, along with the constants, flag
 * enums and structs those signatures take. The declarations chain through handles: a window handle
 * from FindWindow, FindWindowEx or GetForegroundWindow feeds GetWindowLong, SetWindowLong,
 * SetWindowPos and MonitorFromWindow, and the monitor handle from MonitorFromWindow feeds
 * GetMonitorInfo. RECT is shared by the monitor structs and the AdjustWindowRect pair.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Cyrotor.Interop
{
    public static class User32
    {
        /// <summary>
        /// MonitorFromWindow fallbacks: DEFAULTTONULL returns IntPtr.Zero for a window on no
        /// monitor, while the other two return the primary or nearest monitor instead.
        /// </summary>
        public const int MONITOR_DEFAULTTONULL = 0;
        public const int MONITOR_DEFAULTTOPRIMARY = 1;
        public const int MONITOR_DEFAULTTONEAREST = 2;
        public const byte VK_SHIFT = 0x10;
        public const byte VK_LSHIFT = 0xA0;
        public const byte VK_RSHIFT = 0xA1;
        public const byte VK_NUMLOCK = 0x90;
        public const byte VK_CAPSLOCK = 0x14;
        /// <summary>
        /// A full keystroke through keybd_event takes two calls, first with KEYEVENTF_KEYDOWN and
        /// then with KEYEVENTF_KEYUP, so toggling VK_CAPSLOCK needs a press and a release.
        /// </summary>
        public const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        public const uint KEYEVENTF_KEYDOWN = 0x0000;
        public const uint KEYEVENTF_KEYUP = 0x0002;

        /// <summary>
        /// Each MessageBox enum covers its own bit range, so values from several are ORed and cast
        /// to uint for MessageBox's type: OkCancel (0x1) | Question (0x20) | Button2 (0x100) gives
        /// 0x121.
        /// </summary>
        [Flags]
        public enum MessageBoxModality : uint
        {
            Modal = 0x00000000,
            SystemModal = 0x00001000,
            TaskModal = 0x00002000
        }

        [Flags]
        public enum MessageBoxOptions : uint
        {
            DefaultDesktopOnly = 0x00020000,
            Right = 0x00080000,
            RTLReading = 0x00100000,
            SetForeground = 0x00010000,
            TopMost = 0x00040000,
            ServiceNotification = 0x00200000
        }

        [Flags]
        public enum MessageBoxDefaultButton : uint
        {
            Button1 = 0x00000000,
            Button2 = 0x00000100,
            Button3 = 0x00000200,
            Button4 = 0x00000300
        }

        [Flags]
        public enum MessageBoxButtons : uint
        {
            AbortRetryIgnore = 0x00000002,
            CancelTryContinue = 0x00000006,
            Help = 0x00004000,
            Ok = 0x00000000,
            OkCancel = 0x00000001,
            RetryCancel = 0x00000005,
            YesNo = 0x00000004,
            YesNoCancel = 0x00000003
        }

        /// <summary>
        /// Error and Hand share 0x10, and Information, Stop and Warning alias other members, so
        /// turning a value back into a name may show either alias.
        /// </summary>
        [Flags]
        public enum MessageBoxIcon : uint
        {
            Asterisk = 0x00000040,
            Error = 0x00000010,
            Exclamation = 0x00000030,
            Hand = 0x00000010,
            Information = MessageBoxIcon.Asterisk,
            Question = 0x00000020,
            Stop = MessageBoxIcon.Hand,
            Warning = MessageBoxIcon.Exclamation
        }

        /// <summary>
        /// Mixes WS_ styles in the high bits with WS_EX_ extended styles in the low bits; the
        /// extended ones belong in AdjustWindowRectEx's dwExStyle or under GWL_EXSTYLE, not
        /// GWL_STYLE. WS_GROUP equals WS_MINIMIZEBOX and WS_TABSTOP equals WS_MAXIMIZEBOX.
        /// </summary>
        [Flags]
        public enum WindowStyles : uint
        {
            WS_OVERLAPPED = 0x00000000,
            WS_POPUP = 0x80000000,
            WS_CHILD = 0x40000000,
            WS_MINIMIZE = 0x20000000,
            WS_VISIBLE = 0x10000000,
            WS_DISABLED = 0x08000000,
            WS_CLIPSIBLINGS = 0x04000000,
            WS_CLIPCHILDREN = 0x02000000,
            WS_MAXIMIZE = 0x01000000,
            WS_BORDER = 0x00800000,
            WS_DLGFRAME = 0x00400000,
            WS_VSCROLL = 0x00200000,
            WS_HSCROLL = 0x00100000,
            WS_SYSMENU = 0x00080000,
            WS_THICKFRAME = 0x00040000,
            WS_GROUP = 0x00020000,
            WS_TABSTOP = 0x00010000,
            WS_MINIMIZEBOX = 0x00020000,
            WS_MAXIMIZEBOX = 0x00010000,
            WS_CAPTION = WS_BORDER | WS_DLGFRAME,
            WS_TILED = WS_OVERLAPPED,
            WS_ICONIC = WS_MINIMIZE,
            WS_SIZEBOX = WS_THICKFRAME,
            WS_TILEDWINDOW = WS_OVERLAPPEDWINDOW,
            /// <summary>
            /// Resolves to 0x00CF0000: caption 0x00C00000, sysmenu 0x80000, thickframe 0x40000 and
            /// the two boxes 0x30000.
            /// </summary>
            WS_OVERLAPPEDWINDOW = WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX,
            WS_POPUPWINDOW = WS_POPUP | WS_BORDER | WS_SYSMENU,
            WS_CHILDWINDOW = WS_CHILD,
            WS_EX_DLGMODALFRAME = 1,
            WS_EX_NOPARENTNOTIFY = 4,
            WS_EX_TOPMOST = 8,
            WS_EX_ACCEPTFILES = 16,
            WS_EX_TRANSPARENT = 32,
            WS_EX_MDICHILD = 64,
            WS_EX_TOOLWINDOW = 128,
            WS_EX_WINDOWEDGE = 256,
            WS_EX_CLIENTEDGE = 512,
            WS_EX_CONTEXTHELP = 1024,
            WS_EX_RIGHT = 4096,
            WS_EX_LEFT = 0,
            WS_EX_RTLREADING = 8192,
            WS_EX_LTRREADING = 0,
            WS_EX_LEFTSCROLLBAR = 16384,
            WS_EX_RIGHTSCROLLBAR = 0,
            WS_EX_CONTROLPARENT = 65536,
            WS_EX_STATICEDGE = 131072,
            WS_EX_APPWINDOW = 262144,
            WS_EX_OVERLAPPEDWINDOW = WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE,
            WS_EX_PALETTEWINDOW = WS_EX_WINDOWEDGE | WS_EX_TOOLWINDOW | WS_EX_TOPMOST,
            WS_EX_LAYERED = 524288,
            WS_EX_NOINHERITLAYOUT = 1048576,
            WS_EX_LAYOUTRTL = 4194304,
            WS_EX_COMPOSITED = 33554432,
            WS_EX_NOACTIVATE = 134217728
        }

        /// <summary>
        /// SWP_DRAWFRAME equals SWP_FRAMECHANGED and SWP_NOREPOSITION equals SWP_NOOWNERZORDER;
        /// after SetWindowLong changes GWL_STYLE, calling SetWindowPos with SWP_FRAMECHANGED |
        /// SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER (0x27) applies the new frame without moving the
        /// window.
        /// </summary>
        [Flags]
        public enum SetWindowPosFlags
        {
            SWP_ASYNCWINDOWPOS = 0x4000,
            SWP_DEFERERASE = 0x2000,
            SWP_DRAWFRAME = 0x0020,
            SWP_FRAMECHANGED = 0x0020,
            SWP_HIDEWINDOW = 0x0080,
            SWP_NOACTIVATE = 0x0010,
            SWP_NOCOPYBITS = 0x0100,
            SWP_NOMOVE = 0x0002,
            SWP_NOOWNERZORDER = 0x0200,
            SWP_NOREDRAW = 0x0008,
            SWP_NOREPOSITION = 0x0200,
            SWP_NOSENDCHANGING = 0x0400,
            SWP_NOSIZE = 0x0001,
            SWP_NOZORDER = 0x0004,
            SWP_SHOWWINDOW = 0x0040
        }
        /// <summary>
        /// GWL_ indices are negative and address window data, while the DWLP_ values are positive
        /// offsets into a dialog's extra window bytes.
        /// </summary>
        public enum WindowLongFlags
        {
            GWL_EXSTYLE = -20,
            GWLP_HINSTANCE = -6,
            GWLP_HWNDPARENT = -8,
            GWL_ID = -12,
            GWL_STYLE = -16,
            GWL_USERDATA = -21,
            GWL_WNDPROC = -4,
            DWLP_USER = 0x8,
            DWLP_MSGRESULT = 0x0,
            DWLP_DLGPROC = 0x4
        }

        internal const string Dll = "user32";

        /// <summary>
        /// SetLastError = true keeps the Win32 error for Marshal.GetLastWin32Error when the lookup
        /// returns IntPtr.Zero; a null className or windowTitle matches any window.
        /// </summary>
        [DllImport(Dll, SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport(Dll, SetLastError = true)]
        public static extern IntPtr FindWindow(string className, string windowTitle);

        [DllImport(Dll)]
        public static extern IntPtr GetForegroundWindow();

        [DllImport(Dll, SetLastError = true)]
        public static extern IntPtr GetWindowLong(IntPtr hwnd, WindowLongFlags flags);

        /// <summary>
        /// Grows a client-area RECT in place to the window rectangle the styles need, so left and
        /// top usually shrink and right and bottom grow.
        /// </summary>
        [DllImport(Dll, SetLastError = true)]
        public static extern bool AdjustWindowRect(ref RECT lpRect, WindowStyles dwStyle, bool bMenu);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool AdjustWindowRectEx(ref RECT lpRect, WindowStyles dwStyle, bool bMenu, WindowStyles dwExStyle);

        [DllImport(Dll)]
        public static extern int SetWindowLong(IntPtr hwnd, WindowLongFlags nIndex, int dwNewLong);

        [DllImport(Dll)]
        public static extern bool SetWindowPos(IntPtr hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags flags);

        [DllImport(Dll)]
        public static extern bool UpdateWindow(IntPtr hwnd);

        /// <summary>
        /// info.cbSize must first be set to Marshal.SizeOf of the struct, or the call fails.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr hmonitor, ref MONITORINFO info);

        /// <summary>
        /// Binds to the same entry point as GetMonitorInfo; passing the larger struct with its own
        /// cbSize makes the call also fill szDevice.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Auto, EntryPoint = "GetMonitorInfo")]
        public static extern bool GetMonitorInfoEx(IntPtr hmonitor, ref MONITORINFOEX info);

        /// <summary>
        /// The int result is the id of the pressed button.
        /// </summary>
        [DllImport(Dll, CharSet = CharSet.Unicode)]
        public static extern int MessageBox(IntPtr handle, string text, string caption, uint type);

        [DllImport(Dll)]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, UInt32 dwFlags);

        [DllImport(Dll, CharSet = CharSet.Auto, ExactSpelling = true, EntryPoint = "SetCursor")]
        public static extern IntPtr SetCursor(IntPtr hCursor);

        /// <summary>Loads a cursor from a file</summary>
        /// <remarks>http://msdn.microsoft.com/en-us/library/ms648390(VS.85).aspx</remarks>
        /// <param name="lpFileName">Path to the cursor file</param>
        /// <returns>A handle to the cursor</returns>
        [DllImport(Dll, EntryPoint = "LoadCursorFromFile")]
        public static extern IntPtr LoadCursorFromFile(string lpFileName);

        [DllImport(Dll, CharSet = CharSet.Auto, EntryPoint = "SetClassLong")]
        public static extern IntPtr SetClassLong(HandleRef hWnd, int nIndex, long dwNewLong);

        [DllImport(Dll, EntryPoint = "SetClassLong")]
        public static extern UInt32 SetClassLongPtr32(HandleRef hWnd, int nIndex, UInt32 dwNewLong);
        

        /// <summary>
        /// Every field is 4 bytes wide, so the layout is 4 + 16 + 16 + 4 = 40 bytes, the value
        /// cbSize needs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MONITORINFO
        {
            public Int32 cbSize;
            public User32.RECT rcMonitor;
            public User32.RECT rcWork;
            public UInt32 dwFlags;
        }

        /// <summary>
        /// Adds a 32-char device name inline; marshalled as Unicode that gives 40 + 64 = 104 bytes
        /// for cbSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MONITORINFOEX
        {
            public Int32 cbSize;
            public User32.RECT rcMonitor;
            public User32.RECT rcWork;
            public UInt32 dwFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice;
        }

        /// <summary>
        /// A negative result (high bit set) means the key is down, and the low bit is the toggle
        /// state, so (GetKeyState(VK_CAPSLOCK) &amp; 1) != 0 means Caps Lock is on.
        /// </summary>
        [DllImport(User32.Dll, CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern short GetKeyState(int keyCode);

        /// <summary>
        /// lpKeyState must hold 256 bytes, one per virtual-key code, each with the same down and
        /// toggle bits as GetKeyState.
        /// </summary>
        [DllImport(User32.Dll)]
        public static extern int GetKeyboardState(Byte[] lpKeyState);

        [DllImport(User32.Dll)]
        public static extern void keybd_event(Byte bVk,Byte bScan,UInt32 dwFlags, Int32 dwExtraInfo);

        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// right and bottom are exclusive, so width is right - left: left 10 and right 110 give
        /// 100.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
