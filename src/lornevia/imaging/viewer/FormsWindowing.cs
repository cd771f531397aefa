using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.ms.vjsharp.lang;
using java.awt;
using java.awt.geom;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;



namespace lornevia.imaging.viewer {
   public partial class FormsWindowing : Windowing {
      private FormsViewer parent;
      private ImagingConnection server;
      
      private const int MK_LBUTTON = 1;
      private const int MK_RBUTTON = 2;
      private const int MK_SHIFT = 4;
      private const int MK_CONTROL = 8;
      private const int MK_MBUTTON = 16;
      private const int MK_ALT = 32;
      private const int WM_MOUSEMOVE = 512;
      private const int WM_LBUTTONDOWN = 513;
      private const int WM_LBUTTONUP = 514;
      private const int WM_LBUTTONDBLCLK = 515;
      private const int WM_RBUTTONDOWN = 516;
      private const int WM_RBUTTONUP = 517;
      private const int WM_RBUTTONDBLCLK = 518;
      private const int WM_MBUTTONDOWN = 519;
      private const int WM_MBUTTONUP = 520;
      private const int WM_MBUTTONDBLCLK = 521;
      private const int WM_MOUSEWHEEL = 522;
      private const int WM_MOUSEHOVER = 673;
      private const int WM_MOUSELEAVE = 675;
      private const int WM_KEYDOWN = 256;
      private const int WM_KEYUP = 257;
      private const int WM_CHAR = 258;
      private const int VK_BACK = 8;
      private const int VK_CANCEL = 3;
      private const int VK_CAPITAL = 20;
      private const int VK_CONTROL = 17;
      private const int VK_DECIMAL = 110;
      private const int VK_DELETE = 46;
      private const int VK_DIVIDE = 111;
      private const int VK_DOWN = 40;
      private const int VK_END = 35;
      private const int VK_ESCAPE = 27;
      private const int VK_F1 = 112;
      private const int VK_F10 = 121;
      private const int VK_F11 = 122;
      private const int VK_F12 = 123;
      private const int VK_F13 = 124;
      private const int VK_F14 = 125;
      private const int VK_F15 = 126;
      private const int VK_F2 = 113;
      private const int VK_F3 = 114;
      private const int VK_F4 = 115;
      private const int VK_F5 = 116;
      private const int VK_F6 = 117;
      private const int VK_F7 = 118;
      private const int VK_F8 = 119;
      private const int VK_F9 = 120;

        private const int VK_HOME = 36;
        private const int VK_INSERT = 45;
        private const int VK_LBUTTON = 1;
        private const int VK_LEFT = 37;
        private const int VK_MBUTTON = 4;
        private const int VK_MENU = 18;
        private const int VK_MULTIPLY = 106;
        private const int VK_NEXT = 34;
        private const int VK_NUMLOCK = 144;
        private const int VK_NUMPAD0 = 96;
        private const int VK_NUMPAD1 = 97;
        private const int VK_NUMPAD2 = 98;
        private const int VK_NUMPAD3 = 99;
        private const int VK_NUMPAD4 = 100;
        private const int VK_NUMPAD5 = 101;
        private const int VK_NUMPAD6 = 102;
        private const int VK_NUMPAD7 = 103;
        private const int VK_NUMPAD8 = 104;
        private const int VK_NUMPAD9 = 105;
        private const int VK_PAUSE = 19;
        private const int VK_PRIOR = 33;
        private const int VK_RBUTTON = 2;
        private const int VK_RETURN = 13;
        private const int VK_RIGHT = 39;
        private const int VK_SCROLL = 145;
        private const int VK_SEPARATOR = 108;
        private const int VK_SHIFT = 16;
        private const int VK_SNAPSHOT = 44;
        private const int VK_SPACE = 32;
        private const int VK_SUBTRACT = 109;
        private const int VK_TAB = 9;
        private const int VK_UP = 38;
        private const int VK_ADD = 107;

        private const int VK_APP1 = 193;
        private const int VK_APP2 = 194;
        private const int VK_APP3 = 195;
        private const int VK_APP4 = 196;
        private const int VK_APP5 = 197;
        private const int VK_APP6 = 198;

        /// <summary>
        /// Key translation state is static and so shared by every pane. Because the messages arrive
        /// on one UI thread, a key-down and its WM_CHAR follow each other without interleaving.
        /// </summary>
        private static int lastAscii = 0;
        private static int lastKey = 0;
        private static int keyCode = 0;
        private static int character = 0;
        private static bool lastVirtual = false;
        private static bool lastNull = false;
        private static bool lastDead = false;
        /// <summary>
        /// The 256 entries form one keyboard-state array, indexed by virtual key code, with the
        /// high bit set for a key that is down. It must be allocated, because the native calls
        /// write into it.
        /// </summary>
        private static sbyte[] keyboard = new sbyte[256];
        
        
        public static readonly short[] ACCENTS = new short[] {
            (short)'\'', (short)'\u0301', (short)'\u0301', (short)'\u0301', (short)'\u0301', (short)'\u0301', (short)'\'',
            (short)'~', (short)'\u0303', (short)'\u0303', (short)'\u0303', (short)'\u0303', (short)'\u0303', (short)'~',
            (short)'`', (short)'\u0300', (short)'\u0300', (short)'\u0300', (short)'\u0300', (short)'\u0300', (short)'`',
            (short)'^', (short)'\u0302', (short)'\u0302', (short)'\u0302', (short)'\u0302', (short)'\u0302', (short)'^',
            (short)':', (short)'\u0308', (short)'\u0308', (short)'\u0308', (short)'\u0308', (short)'\u0308', (short)':',
            (short)'"', (short)'\u030B', (short)'\u030B', (short)'\u030B', (short)'\u030B', (short)'\u030B', (short)'"'
        };

        /// <summary>
         ///  key code for the backspace (<b>BS</b>) key.
         /// </summary>
        public const char BS = '\u0008';
        /// <summary>
        /// key code for the carriage return (<b>CR</b>) key.
        /// </summary>
        public const char CR = '\r';
        /// <summary>
        /// key code for the delete (<b>DEL</b>) key.
        /// </summary>
        public const char DEL = '\u007F';
        /// <summary>
        /// key code for the escape (<b>ESC</b>) key.
        /// </summary>
        public const char ESC = '\u001B';
        /// <summary>
        /// key code for the line feed (<b>LF</b>) key.
        /// </summary>
        public const char LF = '\n';
        /// <summary>
        /// key code for the tab (<b>TAB</b>) key.
        /// </summary>
        public const char TAB = '\t';

        /// <summary>
        /// Mask to determine if the key modifier is <b>ALT</b>.
        /// </summary>
        public const int ALT = 1 << 16;
        /// <summary>
        /// Mask to determine if the key modifier is <b>SHIFT</b>.
        /// </summary>
        public const int SHIFT = 1 << 17;
        /// <summary>
        /// Mask to determine if the key modifier is <b>CTRL</b>.
        /// </summary>
        public const int CTRL = 1 << 18;
        /// <summary>
        /// Mask to determine if the key modifier is <b>CONTROL</b>.
        /// </summary>
        public const int CONTROL = 1 << 18;
        /// <summary>
        /// Mask to determine if the key modifier is <b>COMMAND</b>.
        /// </summary>
        public const int COMMAND = 1 << 22;

        /// <summary>
        /// Mask to determine if a key is virtual (defined on the keyboard)
        /// or is a Unicode character.
        /// </summary>
        public const int KEYCODE_BIT = (1 << 24);
        /// <summary>
        /// Mask to determine any native keys or modifiers from a key mask.
        /// </summary>
        public const int KEY_MASK = 0x100FFFF;
        /// <summary>
        /// KeyCode for the up arrow key.
        /// </summary>
        public const int ARROW_UP = (KEYCODE_BIT + 0x1);
        /// <summary>
        /// KeyCode for the down arrow key.
        /// </summary>
        public const int ARROW_DOWN = (KEYCODE_BIT + 0x2);
        /// <summary>
        /// KeyCode for the left arrow key.
        /// </summary>
        public const int ARROW_LEFT = (KEYCODE_BIT + 0x3);
        /// <summary>
        /// KeyCode for the right arrow key.
        /// </summary>
        public const int ARROW_RIGHT = (KEYCODE_BIT + 0x4);
        /// <summary>
        /// KeyCode for the page up key.
        /// </summary>
        public const int PAGE_UP = (KEYCODE_BIT + 0x5);
        /// <summary>
        /// KeyCode for the page down key.
        /// </summary>
        public const int PAGE_DOWN = (KEYCODE_BIT + 0x6);
        /// <summary>
        /// KeyCode for the home key.
        /// </summary>
        public const int HOME = (KEYCODE_BIT + 0x7);
        /// <summary>
        /// KeyCode for the end key.
        /// </summary>
        public const int END = (KEYCODE_BIT + 0x8);
        /// <summary>
        /// KeyCode for the insert key.
        /// </summary>
        public const int INSERT = (KEYCODE_BIT + 0x9);
        /// <summary>
        /// KeyCode for the function F1 key.
        /// </summary>
        public const int F1 = (KEYCODE_BIT + 0xA);
        /// <summary>
        /// KeyCode for the function F2 key.
        /// </summary>
        public const int F2 = (KEYCODE_BIT + 0xB);
        /// <summary>
        /// KeyCode for the function F3 key.
        /// </summary>
        public const int F3 = (KEYCODE_BIT + 0xC);
        /// <summary>
        /// KeyCode for the function F4 key.
        /// </summary>
        public const int F4 = (KEYCODE_BIT + 0xD);
        /// <summary>
        /// KeyCode for the function F5 key.
        /// </summary>
        public const int F5 = (KEYCODE_BIT + 0xE);
        /// <summary>
        /// KeyCode for the function F6 key.
        /// </summary>
        public const int F6 = (KEYCODE_BIT + 0xF);
        /// <summary>
        /// KeyCode for the function F7 key.
        /// </summary>
        public const int F7 = (KEYCODE_BIT + 0x10);
        /// <summary>
        /// KeyCode for the function F8 key.
        /// </summary>
        public const int F8 = (KEYCODE_BIT + 0x11);
        /// <summary>
        /// KeyCode for the function F9 key.
        /// </summary>
        public const int F9 = (KEYCODE_BIT + 0x12);
        /// <summary>
        /// KeyCode for the function F10 key.
        /// </summary>
        public const int F10 = (KEYCODE_BIT + 0x13);
        /// <summary>
        /// KeyCode for the function F11 key.
        /// </summary>
        public const int F11 = (KEYCODE_BIT + 0x14);
        /// <summary>
        /// KeyCode for the function F12 key.
        /// </summary>
        public const int F12 = (KEYCODE_BIT + 0x15);
        /// <summary>
        /// KeyCode for the function F13 key.
        /// </summary>
        public const int F13 = (KEYCODE_BIT + 0x16);
        /// <summary>
        /// KeyCode for the function F14 key.
        /// </summary>
        public const int F14 = (KEYCODE_BIT + 0x17);
        /// <summary>
        /// KeyCode for the function F15 key.
        /// </summary>
        public const int F15 = (KEYCODE_BIT + 0x18);
        /// <summary>
        /// KeyCode for the keypad multiply key.
        /// </summary>
        public const int KEYPAD_MULTIPLY = (KEYCODE_BIT + 0x2A);
        /// <summary>
        /// KeyCode for the keypad add key.
        /// </summary>
        public const int KEYPAD_ADD = (KEYCODE_BIT + 0x2B);
        /// <summary>
        /// KeyCode for the keypad subtract key.
        /// </summary>
        public const int KEYPAD_SUBTRACT = (KEYCODE_BIT + 0x2D);
        /// <summary>
        /// KeyCode for the keypad decimal key.
        /// </summary>
        public const int KEYPAD_DECIMAL = (KEYCODE_BIT + 0x2E);
        /// <summary>
        /// KeyCode for the keypad divide key.
        /// </summary>
        public const int KEYPAD_DIVIDE = (KEYCODE_BIT + 0x2F);
        /// <summary>
        /// KeyCode for the keypad 0 key.
        /// </summary>
        public const int KEYPAD_0 = (KEYCODE_BIT + 0x30);
        /// <summary>
        /// KeyCode for the keypad 1 key.
        /// </summary>
        public const int KEYPAD_1 = (KEYCODE_BIT + 0x31);
        /// <summary>
        /// KeyCode for the keypad 2 key.
        /// </summary>
        public const int KEYPAD_2 = (KEYCODE_BIT + 0x32);
        /// <summary>
        /// KeyCode for the keypad 3 key.
        /// </summary>
        public const int KEYPAD_3 = (KEYCODE_BIT + 0x33);
        /// <summary>
        /// KeyCode for the keypad 4 key.
        /// </summary>
        public const int KEYPAD_4 = (KEYCODE_BIT + 0x34);
        /// <summary>
        /// KeyCode for the keypad 5 key.
        /// </summary>
        public const int KEYPAD_5 = (KEYCODE_BIT + 0x35);
        /// <summary>
        /// KeyCode for the keypad 6 key.
        /// </summary>
        public const int KEYPAD_6 = (KEYCODE_BIT + 0x36);
        /// <summary>
        /// KeyCode for the keypad 7 key.
        /// </summary>
        public const int KEYPAD_7 = (KEYCODE_BIT + 0x37);
        /// <summary>
        /// KeyCode for the keypad 8 key.
        /// </summary>
        public const int KEYPAD_8 = (KEYCODE_BIT + 0x38);
        /// <summary>
        /// KeyCode for the keypad 9 key.
        /// </summary>
        public const int KEYPAD_9 = (KEYCODE_BIT + 0x39);
        /// <summary>
        /// KeyCode for the keypad equal key.
        /// </summary>
        public const int KEYPAD_EQUAL = (KEYCODE_BIT + 0x3D);
        /// <summary>
        /// KeyCode for the keypad enter key.
        /// </summary>
        public const int KEYPAD_CR = (KEYCODE_BIT + 0x50);
        /// <summary>
        /// KeyCode for the CAPS_LOCK key.
        /// </summary>
        public const int CAPS_LOCK = (KEYCODE_BIT + 0x52);
        /// <summary>
        /// KeyCode for the NUM_LOCK key.
        /// </summary>
        public const int NUM_LOCK = (KEYCODE_BIT + 0x53);
        /// <summary>
        /// KeyCode for the SCROLL_LOCK key.
        /// </summary>
        public const int SCROLL_LOCK = (KEYCODE_BIT + 0x54);
        /// <summary>
        /// KeyCode for the PAUSE key.
        /// </summary>
        public const int PAUSE = (KEYCODE_BIT + 0x55);
        /// <summary>
        /// KeyCode for the BREAK key.
        /// </summary>
        public const int BREAK = (KEYCODE_BIT + 0x56);
        /// <summary>
        /// KeyCode for the PRINT_SCREEN key.
        /// </summary>
        public const int PRINT_SCREEN = (KEYCODE_BIT + 0x57);

        /// <summary>
        /// Table mapping SWT key values to VK key values, organized for fast
        /// lookups
        /// </summary>
        public static readonly int[][] KeyTable = new int[][] {
            new int[] { ALT, 18 },
            new int[] { CTRL, 17 },
            new int[] { SHIFT, 16 },
            new int[] { COMMAND, VK_APP1 },
            new int[] { ARROW_UP, 38 },
            new int[] { ARROW_DOWN, 40 },
            new int[] { ARROW_LEFT, 37 },
            new int[] { ARROW_RIGHT, 39 },
            new int[] { END, 35 },
            new int[] { F1, 112 },
            new int[] { F10, 121 },
            new int[] { F11, 122 },
            new int[] { F12, 123 },
            new int[] { F13, 124 },
            new int[] { F14, 125 },
            new int[] { F15, 126 },
            new int[] { F2, 113 },
            new int[] { F3, 114 },
            new int[] { F4, 115 },
            new int[] { F5, 116 },
            new int[] { F6, 117 },
            new int[] { F7, 118 },
            new int[] { F8, 119 },
            new int[] { F9, 120 },
            new int[] { HOME, 36 },
            new int[] { INSERT, 45 },
            new int[] { PAGE_DOWN, 34 },
            new int[] { PAGE_UP, 33 },
        };

        /// <summary>
        /// True if we are in Windows 3.1 or higher
        /// (Never exposed outside of this class)
        /// </summary>
        private static readonly bool IsWin32s = WIN32_MAJOR == 0;
        /// <summary>
        /// True if the platform is win95 or greater
        /// </summary>
        private static readonly bool IsWin95 = WIN32_MAJOR > 4 || (WIN32_MAJOR == 4 && WIN32_MINOR > 0);

        /// <summary>
        /// True if the platform is Windows NT
        /// </summary>
        private static readonly bool IsWinNT = WIN32_MAJOR >= 4 && !IsWin95;
        /// <summary>
        /// True if the platform is Windows CE
        /// </summary>
        private static readonly bool IsWinCE = Environment.OSVersion.Platform == PlatformID.WinCE;
        /// <summary>
        /// True if the platform is PPC
        /// </summary>
        private static readonly bool IsPPC = false;
        /// <summary>
        /// True if the platform is HPC
        /// </summary>
        private static readonly bool IsHPC = false;
        /// <summary>
        /// True if the platform is SmartPhone
        /// </summary>
        private static readonly bool IsSP = false;

        /// <summary>
        /// True if the current UI language is Double Byte.  Used along with the isUnicode
        /// to determine if characters need to be translated to double byte for non-
        /// unicode operations.
        /// (Never exposed outside of this class)
        /// </summary>
        private static readonly bool IsDBLocale = !System.Text.Encoding.Default.IsSingleByte;
        /// <summary>
        /// True if the current platform supports Unicode
        /// (Never exposed outside of this class)
        /// </summary>
        private static readonly bool IsUnicode = (IsWinNT || IsWinCE);

        /// <summary>
        /// Windows majorVersion number
        /// </summary>
        private static readonly int WIN32_MAJOR = Environment.OSVersion.Version.Major;

        /// <summary>
        /// Windows minorVersion number
        /// </summary>
        private static readonly int WIN32_MINOR = Environment.OSVersion.Version.Minor;

		// Windows constants

		private const int VER_PLATFORM_WIN32s = 0;
		private const int VER_PLATFORM_WIN32_WINDOWS = 1;
		private const int VER_PLATFORM_WIN32_NT = 2;
		private const int VER_PLATFORM_WIN32_CE = 3;

        /// <summary>
        /// The state of a modifier key or mouse button, answered through Windows Forms as Mono has no
        /// user32: negative while it is held.
        /// </summary>
        private static short GetKeyState(int nVirtKey) {
            Keys keys = Control.ModifierKeys;
            MouseButtons buttons = Control.MouseButtons;
            bool held = nVirtKey == VK_MENU ? (keys & Keys.Alt) != 0
                : nVirtKey == VK_SHIFT ? (keys & Keys.Shift) != 0
                : nVirtKey == VK_CONTROL ? (keys & Keys.Control) != 0
                : nVirtKey == VK_LBUTTON ? (buttons & MouseButtons.Left) != 0
                : nVirtKey == VK_MBUTTON ? (buttons & MouseButtons.Middle) != 0
                : nVirtKey == VK_RBUTTON && (buttons & MouseButtons.Right) != 0;
            return (short)(held ? -128 : 0);
        }
        /// <summary>
        /// The keyboard calls of the key handlers, answered for a US layout as Mono has no user32: the
        /// character of a virtual key (MapVirtualKey's type 2 gives it unshifted, a letter in upper case;
        /// ToAscii with the Shift and Control of the key state), the key state from GetKeyState. No key
        /// is dead, and Mono's default encodings have no DBCS lead bytes.
        /// </summary>
        private static int keyChar(int vk, bool shift) {
            String plain = "0123456789;=,-./`[\\]'", shifted = ")!@#$%^&*(:+<_>?~{|}\"";
            int i = '0' <= vk && vk <= '9' ? vk - '0' : 0xBA <= vk && vk <= 0xC0 ? vk - 0xBA + 10
                : 0xDB <= vk && vk <= 0xDE ? vk - 0xDB + 17 : -1;
            if (i >= 0)
                return shift ? shifted[i] : plain[i];
            if ('A' <= vk && vk <= 'Z')
                return shift ? vk : vk + 32;
            if (VK_NUMPAD0 <= vk && vk <= VK_DIVIDE)
                return "0123456789*+\0-./"[vk - VK_NUMPAD0];
            return vk == VK_BACK || vk == VK_TAB || vk == VK_RETURN || vk == VK_ESCAPE || vk == VK_SPACE ? vk : 0;
        }
        private static int MapVirtualKey(int uCode, int uMapType) {
            return Char.ToUpper((char)keyChar(uCode, false));
        }
        private static bool GetKeyboardState(sbyte[] lpKeyState) {
            for (int vk = 0; vk < lpKeyState.Length; vk++)
                lpKeyState[vk] = (sbyte)GetKeyState(vk);
            return true;
        }
        private static int ToAscii(int uVirtKey, int uScanCode, sbyte[] lpKeyState, short[] lpChar, int wFlags) {
            int c = keyChar(uVirtKey, lpKeyState[VK_SHIFT] < 0);
            if (lpKeyState[VK_CONTROL] < 0 && c >= 64)
                c &= 0x1F;
            lpChar[0] = (short)c;
            return c == 0 ? 0 : 1;
        }
        private static short CharLowerA(short ch) {
            return (short)Char.ToLower((char)ch);
        }
        private static bool IsDBCSLeadByte(sbyte TestChar) {
            return false;
        }
        [DllImport("user32")] private static extern short VkKeyScan(short ch);
        // Be sure to create an array before calling these methods,
        // a null array does not work correctly
        [DllImport("user32")] private static extern int ToUnicode(int wVirtKey, int wScanCode, sbyte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst=1)] char[] pwszBuff, int cchBuff, int wFlags);
        [DllImport("kernel32")] private static extern bool GetVersionExA(/*OSVERSIONINFOA*/ IntPtr lpVersionInfo);
        [DllImport("kernel32")] private static extern bool GetVersionExW(/*OSVERSIONINFOW*/ IntPtr lpsz);
        [DllImport("user32")] private static extern short CharLowerW(short ch);
        [DllImport("kernel32")] private static extern short OutputDebugString(String msg);

		/// <summary>
		/// The 128 trailing bytes form the fixed version string buffer. The size field is set from
		/// the marshalled size in the constructor, and the native call checks it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class OSVERSIONINFOA {
			public Int32  dwOSVersionInfoSize;
			public Int32  dwMajorVersion;
			public Int32  dwMinorVersion;
			public Int32  dwBuildNumber;
			public Int32  dwPlatformId;
			public sbyte b0, b1, b2, b3, b4, b5, b6, b7, b8, b9;
			public sbyte b10, b11, b12, b13, b14, b15, b16, b17, b18, b19;
			public sbyte b20, b21, b22, b23, b24, b25, b26, b27, b28, b29;
			public sbyte b30, b31, b32, b33, b34, b35, b36, b37, b38, b39;
			public sbyte b40, b41, b42, b43, b44, b45, b46, b47, b48, b49;
			public sbyte b50, b51, b52, b53, b54, b55, b56, b57, b58, b59;
			public sbyte b60, b61, b62, b63, b64, b65, b66, b67, b68, b69;
			public sbyte b70, b71, b72, b73, b74, b75, b76, b77, b78, b79;
			public sbyte b80, b81, b82, b83, b84, b85, b86, b87, b88, b89;
			public sbyte b90, b91, b92, b93, b94, b95, b96, b97, b98, b99;
			public sbyte b100, b101, b102, b103, b104, b105, b106, b107, b108, b109;
			public sbyte b110, b111, b112, b113, b114, b115, b116, b117, b118, b119;
			public sbyte b120, b121, b122, b123, b124, b125, b126, b127;

			public OSVERSIONINFOA() {
				dwOSVersionInfoSize = Marshal.SizeOf(this);
			}
		}

		/// <summary>
		/// This is the Unicode form: the trailing buffer holds 128 chars instead of 128 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		private class OSVERSIONINFOW {
			public Int32  dwOSVersionInfoSize;
			public Int32  dwMajorVersion;
			public Int32  dwMinorVersion;
			public Int32  dwBuildNumber;
			public Int32  dwPlatformId;
			public char b0, b1, b2, b3, b4, b5, b6, b7, b8, b9;
			public char b10, b11, b12, b13, b14, b15, b16, b17, b18, b19;
			public char b20, b21, b22, b23, b24, b25, b26, b27, b28, b29;
			public char b30, b31, b32, b33, b34, b35, b36, b37, b38, b39;
			public char b40, b41, b42, b43, b44, b45, b46, b47, b48, b49;
			public char b50, b51, b52, b53, b54, b55, b56, b57, b58, b59;
			public char b60, b61, b62, b63, b64, b65, b66, b67, b68, b69;
			public char b70, b71, b72, b73, b74, b75, b76, b77, b78, b79;
			public char b80, b81, b82, b83, b84, b85, b86, b87, b88, b89;
			public char b90, b91, b92, b93, b94, b95, b96, b97, b98, b99;
			public char b100, b101, b102, b103, b104, b105, b106, b107, b108, b109;
			public char b110, b111, b112, b113, b114, b115, b116, b117, b118, b119;
			public char b120, b121, b122, b123, b124, b125, b126, b127;
		}
        

        public FormsWindowing(FormsViewer parent) {
            this.parent = parent;
        }

        public virtual ImagingConnection connection() {
            return parent.portal.connection();
        }

        /// <summary>
        /// When the form is disposed the size is 0x0 instead of throwing.
        /// </summary>
        public override Dimension getSize() {
            if (parent.IsDisposed) {
                return new Dimension(0,0);
            } else {
                System.Drawing.Size sz = parent.ClientSize;
                return new Dimension(sz.Width, sz.Height);
            }
        }

        /// <summary>
        /// Base update state is entered before layout is suspended. endUpdate undoes these steps in
        /// the reverse order.
        /// </summary>
        public override void beginUpdate() {
            base.beginUpdate();
            parent.SuspendLayout();
        }

        public override void endUpdate() {
            parent.ResumeLayout();
            base.endUpdate();
        }
        
        /// <summary>
        /// Returns the existing pane for this index. Otherwise it appends panes until the index
        /// exists, so asking for index 3 on an empty list creates panes 0 through 3.
        /// </summary>
        public override WindowPane addPane(int index) {
            Pane pan = (Pane)getPane(index);
            
            if (pan != null)
                return pan;
            
            while (index >= panes.size()) {
                pan = new Pane(this, parent);

				// turn visibility off before the control is added
				pan.Visible = false;

                parent.Controls.Add(pan);
                panes.add(pan);
                pan.AllowDrop = false;
                
                // update the inset borders width the new pane insets!
                updateInsets();
            }
            return pan;
        }        


        /// <summary>
        /// An unknown index is ignored. The native handle is detached before the control leaves the
        /// form, so the screen window stops drawing into it.
        /// </summary>
        public override void removePane(int index) {
            Pane pane = (Pane) getPane(index);
            
            if (pane == null)
                return;
            
            // remove the pane
            pane.unbind();
            // Removing from panes shifts later panes down. Their stored indices are not renumbered
            // here.
            pane.setIndex(-1);

			// turn visibility off before the control is removed
			pane.Visible = false;

            parent.Controls.Remove(pane);
            panes.remove(index);
        }

        public override WindowPane pointToPane(DataPoint dt, String pinName) {
            return getPane(parent.portal.pointToCell(dt, pinName));
        }


        public override WindowPane pointToPane(DataPoint dt) {
            return getPane(parent.portal.pointToCell(dt));
        }
        


        // FROM windowing
        
         public override InsetSite createInset(ContextAspectFactory context, 
                                         DataSet ds, 
                                         Windowing win) {

            return new FormInsetSite(this,context, ds, win);
        }


        /// <summary>
        /// Local class for server side component.
        /// </summary>
        public partial class Pane : UserControl, WindowPane, Viewer.Cell.DrawableArea {
            private const int NOBUTTON = 0;
            private const int BUTTON1 = 1;
            private const int BUTTON2 = 2;
            private const int BUTTON3 = 3;
            private const int MBUTTON_MASK = 2;
            private const int RBUTTON_MASK = 4;
            private const int RAW_MOUSE_DRAGGED = 1;
            private const int RAW_MOUSE_MOVED = 4;
            private const int RAW_MOUSE_PRESSED = 5;
            private const int RAW_MOUSE_RELEASED = 6;

			private FormsViewer parent;
            private ViewerCore viewerCore;
            private ImageArea imageArea;
            private bool selected;
            private bool mouseInside;
            private bool highlightHoverFired;
            private ScreenWindow sw;
            private Viewer.Cell.Decorator cellDecorator;
            private FormsWindowing owner;
            

            public Pane(FormsWindowing forms, FormsViewer parent) {
                owner = forms;
                if (forms == null)
                    ObjectImpl.getClass(forms);
            
                this.selected = false;
                this.mouseInside = false;
                this.highlightHoverFired = false;
                
                this.parent = parent;
                this.viewerCore = parent == null ? null : parent.portal;
            
                // Form Designer Initialization
                InitializeComponent();
            }

            public virtual Windowing windowing() {
                return owner;
            }

            private ViewerCore portal() {
                return viewerCore;
            }

            /// <summary>
            /// The pane index is kept in TabIndex. Setting it to -1 on removal marks the pane as
            /// detached.
            /// </summary>
            public virtual int getIndex() {
                return this.TabIndex;
            }

            public virtual void setIndex(int index) {
                this.TabIndex = index;
            }

            public virtual Viewer getViewer() {
                return parent.IsDisposed ? null : parent;
            }

            /// <summary>
            /// Location and bounds describe the image area inside the border, in the coordinates of
            /// the pane's parent, and not the pane's own bounds. When disposed they are all zero.
            /// </summary>
            public virtual Point getLocation() {
                System.Drawing.Point loc = new System.Drawing.Point(0, 0);
                if (!parent.IsDisposed && !imageArea.IsDisposed)
                    loc = this.Parent.PointToClient(imageArea.PointToScreen(loc));
                return new Point(loc.X, loc.Y);
            }

            public virtual Dimension getSize() {
                Dimension sz = new Dimension(0, 0);
                if (!parent.IsDisposed && !imageArea.IsDisposed)
                    sz = new Dimension(imageArea.Width, imageArea.Height);;
                return sz;
            }

            public virtual Rectangle getBounds() {
                System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, 0, 0);
                if (!parent.IsDisposed && !imageArea.IsDisposed)
                    bounds = Parent.RectangleToClient(imageArea.RectangleToScreen(imageArea.ClientRectangle));
                return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }

            /// <summary>
            /// The hit test uses screen coordinates against the image area only, so a point on the
            /// highlight border misses.
            /// </summary>
            public virtual bool isHit(Point screenp) {
                return !imageArea.IsDisposed && imageArea.RectangleToScreen(imageArea.ClientRectangle).Contains(new System.Drawing.Point(screenp.x, screenp.y));
            }

            public virtual Point cellToScreen(Point c) {
                System.Drawing.Point cellp = new System.Drawing.Point(0, 0);
                if (!imageArea.IsDisposed)
                    cellp = imageArea.PointToScreen(new System.Drawing.Point(c.x, c.y));
                return new Point(cellp.X, cellp.Y);
            }

            public virtual Point screenToCell(Point c) {
                System.Drawing.Point pt = new System.Drawing.Point(0, 0);
                if (!imageArea.IsDisposed)
                    pt = imageArea.PointToClient(new System.Drawing.Point(c.x, c.y));
                return new Point(pt.X, pt.Y);
            }

            public virtual Dimension2D getVirtualSize(Pin pin) {
                return portal() == null ? new Dimension2DImpl.Double(0, 0) : portal().getVirtualSize(this, pin);
            }

            public virtual Point2D cellToImage(Point p) {
                return portal() == null ? new Point2D.Double(0, 0) : portal().cellToImage(this, p);
            }

            public virtual Point2D cellToImage(Point p, Pin pin) {
                return portal() == null ? new Point2D.Double(0, 0) : portal().cellToImage(this, p, pin);
            }

            public virtual Point imageToCell(Point2D p) {
                return portal() == null ? new Point(0, 0) : portal().imageToCell(this, p);
            }

            public virtual Point imageToCell(Point2D p, Pin pin) {
                return portal() == null ? new Point(0, 0) : portal().imageToCell(this, p, pin);
            }

            public virtual DataPoint getDataPoint() {
                return portal() == null ? null : portal().getDataPoint(this);
            }

            public virtual DataPoint getDataPoint(Pin pin) {
                return portal() == null ? null : portal().getDataPoint(this, pin);
            }

            public virtual DataSet[] probe(DataSet scope, Point p, Viewer.Cell.ProbePolicy policy, int tolerance) {
                return (portal() == null ? null : portal().probe(this, scope, p, policy, tolerance));
            }
            
            public virtual ImagingConnection connection() {
                return portal() == null ? null : viewerCore.connection();
            }

            public virtual Object getWindow() {
                return sw;
            }

            public virtual Object setCursor(String cursor) {
                return setCursor(getViewer().getCursor(cursor));
            }

            /// <summary>
            /// Suspends the image area first and then the pane. endUpdate resumes in the reverse
            /// order.
            /// </summary>
            public virtual void beginUpdate() {
                if (imageArea.IsDisposed)
                    return;
                imageArea.SuspendLayout();
                this.SuspendLayout();
            }

            public virtual void endUpdate() {
                if (imageArea.IsDisposed)
                    return;
                this.ResumeLayout();
                imageArea.ResumeLayout();
            }

            /// <summary>
            /// Creates the screen window once, on first bind, and reuses it afterwards. Each bind
            /// resyncs it with the current handle.
            /// </summary>
            public virtual void bind() {
                if (sw == null) {
                    // create an instance of screen window
                    sw = ScreenWindow.newInstance(connection());
                    sw.setBlankingPolicy(ScreenWindow.BlankingPolicy.Idle);
                }
                updateSw();
            }

            /// <summary>
            /// Detaches the native handle, which is 0, but keeps the screen window. A later bind
            /// reattaches the same instance.
            /// </summary>
            public virtual void unbind() {
                if (sw != null)
                    sw.setWindowHandle(0);
            }

            public virtual void suspend() {
                if (sw != null) {
                    ScreenWindow.WindowProxy proxy = sw.getWindowProxy();
                    if (proxy != null)
                        proxy.beginUpdate();
                }
            }

            public virtual void resume() {
                if (sw != null) {
                    ScreenWindow.WindowProxy proxy = sw.getWindowProxy();
                    if (proxy != null)
                        proxy.endUpdate();
                }
            }
            
            /// <summary>
            /// Keeps the screen window pointing at the image area's current native handle. The
            /// handle can be recreated while the control lives. Nothing happens before bind or
            /// after disposal.
            /// </summary>
            private void updateSw() {
                if (sw == null || imageArea == null)
                    return;
                // if, as would be expected, the handle changes
                // while we are in the window, then resync the
                // screen window handle!
                if (imageArea.IsDisposed)
                    return;
                // The handle is compared as a 32-bit value, because that is the form stored in the
                // screen window.
                if (sw.getWindowHandle() != imageArea.Handle.ToInt32())
                    sw.setWindowHandle(imageArea.Handle.ToInt32());
            }

            /// <summary>
            /// True once bind has created a screen window, even if the handle has since been
            /// detached.
            /// </summary>
            public virtual bool isBound() {
                // return true if the handle is connected to the pane!
                return sw == null ? false : true;
            }

            public virtual lornevia.toolkit.Proxy peer() {
                return sw;
            }


            public virtual void show() {
                if (this.IsDisposed)
                    return;
                this.Visible = true;
            }

            public virtual void hide() {
                if (this.IsDisposed)
                    return;
                this.Visible = false;
            }

            public virtual bool isShown() {
                return this.IsDisposed ? false : this.Visible;
            }

            public virtual void setPosition(Rectangle rc) {
                if (this.IsDisposed)
                    return;
                this.Bounds = new System.Drawing.Rectangle(rc.x, rc.y, rc.width, rc.height);
                updateImageAreaLocation();
            }

            public virtual Rectangle getPosition() {
                if (this.IsDisposed)
                    return new Rectangle(0, 0, 0, 0);
                System.Drawing.Rectangle rect = this.Bounds;
                return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
            }

            /// <summary>
            /// Selection only records the flag and redraws the decorator. Focus is a separate
            /// matter.
            /// </summary>
            public virtual void select() {
                if (this.IsDisposed)
                    return;
                this.selected = true;
                decorator().decorate();
            }

            public virtual void unselect() {
                if (this.IsDisposed)
                    return;
                this.selected = false;
                decorator().decorate();
            }

            public virtual bool isSelected() {
                return selected;
            }

            public virtual void focus() {
                if (this.IsDisposed)
                    return;
                imageArea.Focus();
            }

            public virtual bool hasFocus() {
                return imageArea.IsDisposed ? false : imageArea.Focused;
            }

            public virtual void setName(String name) {
                this.Name = name;
            }

            public virtual String getName() {
                return this.Name;
            }

            public virtual Object setCursor(Object cursor) {
                Object oldCursor = this.Cursor;
                this.Cursor = (System.Windows.Forms.Cursor)cursor;
                return oldCursor;
            }

            public virtual Object getCursor() {
                return this.Cursor;
            }

            public virtual void grabMouse() {
                if (imageArea.IsDisposed)
                    return;
                imageArea.Capture = true;
            }

            public virtual void releaseMouse() {
                if (imageArea.IsDisposed)
                    return;
                imageArea.Capture = false;
            }

            public virtual bool hasMouse() {
                return mouseInside;
            }

            /// <summary>
            /// Pixel spacing depends on the monitor under the pane. The pixel size is looked up for
            /// that same monitor index.
            /// </summary>
            public virtual Point2D getDevicePixelSpacing() {
                // retrieve the monitor index and pass it on to the windowing object.
                // which does a conversion using the centre of the image in image
                // space to screen space to get the current monitor.
                // screen space (0,0 = top left monitor)
                return owner.getPixelSpacing(getMonitorIndex(), getPixelSize(getMonitorIndex()));
            }
            
            protected internal virtual Dimension getPixelSize(int index) {
                // retrieve the 'true' physical properties of the monitor this pane occupies.
                return DisplayDeviceImpl.newInstance().getScreenSize(index);
            }

            public virtual void setHighlightThickness(int thickness) {
                this.updateImageAreaLocation();
            }

            /// <summary>
            /// The monitor is chosen from the screen position of the image area's top-left corner.
            /// If no screen contains that point, 0 is returned, which is the first entry of
            /// Screen.AllScreens.
            /// </summary>
            protected internal virtual int getMonitorIndex() {
				Point pt = cellToScreen(new Point(0, 0));

				Screen [] scs = Screen.AllScreens;
				for (int i = 0; i < scs.Length; ++i) {
					System.Drawing.Rectangle r = scs[i].Bounds;
					// The right and bottom edges are exclusive, so a point on a shared edge
					// belongs to only one monitor.
					if (pt.x >= r.X && pt.x < (r.X + r.Width)
						&& pt.y >= r.Y && pt.y < (r.Y + r.Height))
						return i;
				}

				return 0; // default to primary
            }
            
            /// <summary>
            /// Adds a child to the image area, not the pane, so inset controls sit above the image.
            /// Non-controls, controls being disposed, and duplicates are ignored.
            /// </summary>
            public virtual void add(Object o) {
                if (imageArea.IsDisposed)
                    return;
                if (o != null && o is Control) {
                    Control c = (Control)o;
                    if (!c.Disposing) {
                        Control.ControlCollection cc = imageArea.Controls;
                        if (!cc.Contains(c)) {
                            cc.Add(c);
                        }
                    }
                }
            }

            /// <summary>
            /// Removal mirrors add: only a live control that is already a child is removed.
            /// </summary>
            public virtual void remove(Object o) {
                if (imageArea.IsDisposed)
                    return;
                if (o != null && o is Control) {
                    Control c = (Control)o;
                    if (!c.Disposing) {
                        Control.ControlCollection cc = imageArea.Controls;
                        if (cc.Contains(c)) {
                            cc.Remove(c);
                        }
                    }
                }
            }

            public virtual lornevia.toolkit.imaging.ScreenWindow getScreenWindow() {
                return this.sw;
            }


            /// <summary>
            /// These fire helpers do nothing once the pane has been removed from its parent, so
            /// late messages from a detached pane are dropped.
            /// </summary>
            protected internal virtual void fireMouseEvent(int type, 
                                                            int button,
                                                            int screen_x,
                                                            int screen_y,
                                                            int modifiers,
                                                            Viewer.Cell cell, 
                                                            Object nativeEvent) {
                // call the @windowing@ method to dispatch mouse events.
                if (Parent == null)
                    return;
                portal().fireMouseEvent(type, button, screen_x, screen_y, modifiers, cell, nativeEvent);
            }

            protected internal virtual void fireKeyEvent(int keyCode, 
                                                          int value, 
                                                          int modifiers, 
                                                          bool isDown, 
                                                          Viewer.Cell cell,                                          
                                                          Object nativeEvent) {
                if (Parent == null)
                   return;
                portal().fireKeyEvent(keyCode, value, modifiers, isDown, cell, nativeEvent);
            }

            protected internal virtual void fireActionEvent(int eventCode,
                                                      Viewer.Cell cell, 
                                                      Object nativeEvent) {
                if (Parent == null)
                   return;
                 portal().fireActionEvent(eventCode, cell, nativeEvent);
            }

            protected internal virtual void fireHighlightMouseEvent(int type, 
                                                            int button,
                                                            int screen_x,
                                                            int screen_y,
                                                            int modifiers,
                                                            Viewer.Cell cell, 
                                                            Object nativeEvent) {
                // call the @windowing@ method to dispatch mouse events.
                if (Parent == null)
                    return;
                portal().fireHighlightMouseEvent(type, button, screen_x, screen_y, modifiers, cell, nativeEvent);
            }


            private int nativeModifierToModifier(KeyEventArgs e) {
                int modifiers = 0;
				Keys keysFlags = e.Modifiers;
				// Key modifiers map onto the viewer masks. Mouse buttons go into the low bits, the
				// same bits getModifiers uses for mouse messages, so key and mouse events can be
				// compared.
				if ((keysFlags & Keys.Alt).Equals(Keys.Alt)) modifiers |= ALT;
                if ((keysFlags & Keys.Control).Equals(Keys.Control)) modifiers |= CTRL;
                if ((keysFlags & Keys.Shift).Equals(Keys.Shift)) modifiers |= SHIFT;
                if ((keysFlags & Keys.Apps).Equals(Keys.Apps)) modifiers |= COMMAND;
                // should be same as pressed-event
                if ((keysFlags & Keys.LButton).Equals(Keys.LButton)) modifiers |= MK_LBUTTON;
                if ((keysFlags & Keys.MButton).Equals(Keys.MButton)) modifiers |= MBUTTON_MASK;
                if ((keysFlags & Keys.RButton).Equals(Keys.RButton)) modifiers |= RBUTTON_MASK;
                
                return modifiers;
            }
                                        
            private int nativeModifierToModifier(DragEventArgs e) {
                return getModifiers(e.KeyState);
            }
            

            private int getModifiers(int flags) {
                int arg = 0;
                if ((flags & MK_CONTROL) == MK_CONTROL)
                    arg |= CTRL;
                if ((flags & MK_SHIFT) == MK_SHIFT)
                    arg |= SHIFT;
                if ((flags & MK_LBUTTON) == MK_LBUTTON)
                    arg |= MK_LBUTTON;
                if ((flags & MK_MBUTTON) == MK_MBUTTON)
                    arg |= MBUTTON_MASK;
                if ((flags & MK_RBUTTON) == MK_RBUTTON)
                    arg |= RBUTTON_MASK;
                // Mouse flag words carry no Alt bit, so Alt is read from the live key state.
                if (GetKeyState(FormsWindowing.VK_MENU) < 0)
                    arg |= ALT;
                return arg;
            }

            /// <summary>
            /// Left is 1, middle is 2, right is 3. Any other button, or a combination of buttons,
            /// gives 0.
            /// </summary>
            private int nativeButtonToButton(MouseButtons button) {
                if (button.Equals(MouseButtons.Left))
                    return BUTTON1;
                if (button.Equals(MouseButtons.Right))
                    return BUTTON3;
                if (button.Equals(MouseButtons.Middle))
                    return BUTTON2;
                return 0;
            }

            /// <summary>
            /// The low 16 bits of lParam are read as a signed short. A coordinate left of or above
            /// the origin, such as a point on a monitor left of the primary one, stays negative
            /// instead of wrapping to 65535 or so.
            /// </summary>
            private short getLParamX(System.Windows.Forms.Message m) {
                long ld = m.LParam.ToInt64();
                return ((short)ld);
            }

            /// <summary>
            /// The high 16 bits of lParam, read as a signed short like getLParamX.
            /// </summary>
            private short getLParamY(System.Windows.Forms.Message m) {
                long ld = m.LParam.ToInt64();
                return ((short)(ld >> 16));
            }


            /// <summary>
            /// For mouse messages the low word of wParam carries the MK_ button and key flags.
            /// </summary>
            private int getModifiers(System.Windows.Forms.Message m) {
                return getModifiers((int)(m.WParam.ToInt64() & (Int64)0x0FFFFL));
            }
            
            /// <summary> 
            /// Check whether the key is a VK code or not
            /// e.g Enter, space character will not be translated - but are
            /// VK keycodes anyway
            /// 
            /// </summary>
            protected internal virtual bool isVirtualKey(int key) {
                switch (key) {
                    // whitespace chars - not translated for obvious reasons!
                    case VK_TAB:
                    case VK_RETURN:
                    case VK_BACK:
                    case VK_ESCAPE:
                    case VK_SPACE:
                        
                    // modifiers -> not translated
                    case VK_MENU:
                    case VK_SHIFT:
                    case VK_CONTROL:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Answer the US ascii equivalent for the given virtual key or
            /// 0 if there is none.  For example, on a German keyboard with the
            /// current language set to English, VK_Y will return 'z'.
            /// Translation for keys other than virtual keys is not supported.
            /// </summary>
            protected internal virtual int asciiKey(int key) {
                // Answers what the key gives under the current keyboard state. The buffer is
                // zeroed first, so if GetKeyboardState fails no stale state is left behind, and
                // the method then returns 0.
                int i;

                if (IsWinCE)
                    return 0;

                for (i=0;i<keyboard.Length;i++) {
                    keyboard[i] = 0;
                }

                if (!GetKeyboardState(keyboard))
                    return 0;

                if (IsUnicode) {
                    char[] buffer = new char[1];
                    // Only a result of exactly one character counts. Dead keys (negative result),
                    // no character (0) and multi-character results all give 0.
                    if (ToUnicode(key, key, keyboard, buffer, 1, 0) == 1)
                        return buffer[0];
                } else {
                    short[] buffer = new short[1];
                    if (ToAscii(key, key, keyboard, buffer, 0) == 1)
                        return(int)buffer[0];
                }

                return 0;
            }

            /// <summary>
            /// Answer the numeric key for keypad VK code.
            /// </summary>
            protected internal virtual int numpadKey(int key) {
                switch(key) {
                    case VK_NUMPAD0:    return '0';
                    case VK_NUMPAD1:    return '1';
                    case VK_NUMPAD2:    return '2';
                    case VK_NUMPAD3:    return '3';
                    case VK_NUMPAD4:    return '4';
                    case VK_NUMPAD5:    return '5';
                    case VK_NUMPAD6:    return '6';
                    case VK_NUMPAD7:    return '7';
                    case VK_NUMPAD8:    return '8';
                    case VK_NUMPAD9:    return '9';
                    case VK_MULTIPLY:   return '*';
                    case VK_ADD:        return '+';
                    case VK_SEPARATOR:  return 0;
                    case VK_SUBTRACT:   return VK_INSERT;
                    case VK_DECIMAL:    return VK_DELETE;
                    case VK_DIVIDE:     return '/';
                }
                return 0;
            }

            /// <summary>
            /// Answer the shifted key
            /// </summary>
            protected internal virtual int shiftedKey(int key) {
                int i;

                if (IsWinCE)
                    return 0;

                // Unlike asciiKey, the real keyboard state is never read here. The buffer has only
                // Shift marked as down, so the answer does not depend on what else is held.
                for (i=0;i<keyboard.Length;i++) {
                    keyboard[i] = 0;
                }

                // Index 16 is VK_SHIFT. The high bit 0x80 marks the key as pressed in a
                // keyboard-state array.
                keyboard[16] = (sbyte)(keyboard[16] | 0x80);

                if (IsUnicode) {
                    char[] buffer = new char[1];
                    if (ToUnicode(key, key, keyboard, buffer, 1, 0) == 1)
                        return(int)buffer[0];
                } else {
                    short[] buffer = new short[1];
                    if (ToAscii(key, key, keyboard, buffer, 0) == 1)
                        return(int)buffer[0];
                }

                return 0;
            }

            /// <summary>
            /// Answer the control key for the ascii value.
            /// </summary>
            private int controlKey(int key) {
                /* 
                 * When the control key is down, Windows maps ^@ .. ^_
                 * to values 0 .. 31, so the upper-cased characters
                 * 64 .. 95 are mapped the same way.
                 */
                String str = new String((char)key,1);
                // Worked example: 'a' upper-cases to 'A' (65), and 65 & 0xBF gives 1. '[' (91)
                // gives 27. Characters outside 64..95 come back unchanged.
                int newKey = str.ToUpper()[0];
                if (64 <= newKey && newKey <= 95)
                    return newKey & 0xBF;
                return key;
            }

            /// <summary>
            /// Answer a ioc key
            /// </summary>
            protected internal virtual int translateKey(int key) {
                // The virtual key is looked up in KeyTable's VK column and answered with its SWT key
                // code (the code of the interactors' Keys bindings). It answers 0 when the key is not
                // listed, and translateKeyState treats 0 as an unmapped key.
                int i;
                for (i=0;i<KeyTable.Length;i++) {
                    if (KeyTable[i][1] == key)
                        return KeyTable[i][0];
                }
                return 0;
            }

            /// <summary>
            /// Builds modifier flags from the live keyboard state. GetKeyState returns a negative
            /// value while a key is held.
            /// </summary>
            private int getKeyModifiers(bool isDown, int keyCode) {
                int arg = 0;
                if (GetKeyState(VK_MENU) < 0)
                    arg|= ALT;
                if (GetKeyState(VK_SHIFT) < 0)
                    arg|= SHIFT;
                if (GetKeyState(VK_CONTROL) < 0)
                    arg|= CTRL;
                if (GetKeyState(VK_LBUTTON) < 0)
                    arg|= MK_LBUTTON;
                if (GetKeyState(VK_MBUTTON) < 0)
                    arg|= MBUTTON_MASK;
                if (GetKeyState(VK_RBUTTON) < 0)
                    arg|= RBUTTON_MASK;

                // A modifier key reports itself differently on each edge. Its own bit is left out
                // when it is pressed and forced in when it is released. For example, pressing
                // Shift alone reports no SHIFT, and releasing it reports SHIFT.
                if (isDown) {
                    if (keyCode == ALT)
                        arg &= ~ALT;
                    if (keyCode == SHIFT)
                        arg &= ~SHIFT;
                    if (keyCode == CONTROL)
                        arg &= ~CTRL;
                } else {
                    if (keyCode == ALT)
                        arg |= ALT;
                    if (keyCode == SHIFT)
                        arg |= SHIFT;
                    if (keyCode == CONTROL)
                        arg |= CTRL;
                }
                return arg;
            }

            private short CharLower(short ch) {
                return IsUnicode ? CharLowerW(ch) : CharLowerA(ch);
            }
            
            /// <summary>
            /// Post-processes the state left by the last key message into the pair (keyCode,
            /// character) that gets reported. It returns true only when there is something to
            /// report: a mapped key code, a nonzero character, or an explicit NUL typed on the
            /// keyboard.
            /// </summary>
            private bool translateKeyState(int wParam, long lParam) {
	            /*
	             * Backspace may be reported as DEL and Enter as a line
	             * feed; map them back to BS and CR.
	             */
	            switch (lastAscii) {
	                case 0x7F:
		                if (lastKey == VK_BACK)
                            lastAscii = BS;
		                break;
                    case 0x0a:
		                if (lastKey == VK_RETURN)
                            lastAscii = CR;
		                break;
	            }
	            /*
	             * Enter on the keypad has the extended-key bit set;
	             * report it as the keypad enter key.
	             */
	            if (lastKey == VK_RETURN && lastAscii == CR) {
		            // Bit 24 of lParam is the extended-key flag. With Enter it marks the keypad
		            // Enter key, so lastKey becomes KEYPAD_CR while the character stays CR.
		            if ((lParam & 0x1000000) != 0)
                        lastKey = KEYPAD_CR;
	            }
	            
	            if (lastVirtual) {
	                /*
	                 * Bug in Windows.  For some reason, MapVirtualKey(),
	                 * does not map VK_DELETE (0x2E) to DEL (0x7F).  The
	                 * fix is to test for VK_DELETE and set the character
	                 * to DEL (0x7F) explicitly.
	                 */
		            if (lastKey == VK_DELETE) 
                        lastAscii = DEL;
		            /*
		             * VK_CANCEL carries no character.
		             */
		            if (lastKey == VK_CANCEL) 
                        lastAscii = 0;
		            /*
		             * Map the key using the virtual keys defined in SWT.
		             * Any key that has not been mapped by now gets a
		             * zero key code.
		             */
		            keyCode = translateKey(lastKey);
	            } else {
	                // A key that maps to a character reports that lowered character as its key
	                // code. Only virtual keys go through KeyTable.
	                keyCode = lastKey;
	            }
	            
	            // The character is only overwritten when this message produced one, or when a real
	            // NUL was typed. This is why lastNull exists: a zero wParam from WM_CHAR must
	            // still be reported.
	            if (lastAscii != 0 || lastNull) 
                    character = lastAscii;
	                            
	            return (keyCode != 0 || character != 0 || lastNull) ? true : false;
            }

            /// <summary>
            /// Turns WM_KEYDOWN into a key-down event. Keys that produce a character are mostly
            /// left for the WM_CHAR that follows. Only virtual keys, keypad keys and Ctrl+letter
            /// combinations are reported here, so each key press is reported only once.
            /// </summary>
            private void handleWM_KEYDOWN(Message m) {
                int wParam = (int)(m.WParam.ToInt64() & (Int64) 0xFFFFFFFFL);
                long lParam = m.LParam.ToInt64();

                /*
                 * Auto-repeated modifier and lock keys are ignored.
                 */
                switch (wParam) {
                    case VK_SHIFT:
                    case VK_MENU:
                    case VK_CONTROL:
                    case VK_CAPITAL:
                    case VK_NUMLOCK:
                    case VK_SCROLL:
                        // Bit 30 of lParam is the previous-key-state flag. When it is set the key
                        // was already down, so held Shift, Alt, Ctrl and the lock keys do not
                        // repeat their event.
                        if ((lParam & 0x40000000) != 0) return;
                        break;
                }

                // The translation state is static and shared by every pane. It is reset on each
                // key-down so nothing from an earlier key carries into this one.
                lastAscii = lastKey = character = 0;
                lastVirtual = lastNull = lastDead = false;
                
                /*
                 * DBCS lead bytes are skipped on non-Unicode platforms.
                 */
                if (!IsUnicode && IsDBLocale) {
                     sbyte i = (sbyte)(wParam & 0xFF);
                     if (IsDBCSLeadByte(i)) return;
                }
                
                // this 'side-check' is unsupported on WinCE
                int mapKey = IsWinCE ? 0 : MapVirtualKey(wParam, 2);
                // The top bit of the mapped value marks a dead key. That is bit 31 on NT and bit
                // 15 on the other platforms. Dead keys are left to compose in WM_CHAR.
                if (IsWinNT) {
                    if ((mapKey & 0x80000000) != 0) return;
                } else {
                    if ((mapKey & 0x8000) != 0) return;
                }

                // A key counts as virtual when it has no character, or when it is a keypad key.
                // Keypad keys are treated as virtual even though they map to digits.
                lastVirtual = (mapKey == 0) || (numpadKey(wParam)!=0);
                if (lastVirtual)
                {
                    lastKey = wParam;
                    /*
                     * Bug in Windows.  For some reason, MapVirtualKey(),
                     * does not map VK_DELETE (0x2E) to DEL (0x7F).  The
                     * fix is to test for VK_DELETE and set the character
                     * to DEL (0x7F) explicitly.
                     */
                    if (lastKey == VK_DELETE) lastAscii = 0x7F;
                    /*
                     * Keypad keys that already translate to a character
                     * are left to WM_CHAR.
                     */
                    if (VK_NUMPAD0 <= lastKey && lastKey <= VK_DIVIDE) {
                        // The keypad range runs from VK_NUMPAD0 (96) to VK_DIVIDE (111). If the
                        // current keyboard state already gives a character, for example with
                        // NumLock on, WM_CHAR will report it, so nothing is fired here.
                        if (asciiKey (lastKey) != 0) return;   
                        lastAscii = numpadKey(lastKey);
                    }
                }
                else
                {
                    // For a character key the key code is the lowered, unshifted character. 'A'
                    // and 'a' share one key code.
                    lastKey = CharLower((short) mapKey);
                    /*
                     * If the key is a control character, ie control<letter>,
                     * convert the character into a key code opaquely without
                     * looking at the keyboard mapping. 
                     */
                    if (wParam == VK_CANCEL) lastVirtual = true;
                    // When the keyboard state yields a real character other than the key itself,
                    // WM_CHAR will deliver it, so this message stays silent. Space is always left
                    // to WM_CHAR.
                    int asciiValue = asciiKey(wParam);
                    if (asciiValue != 0) {
                        if (asciiValue == VK_SPACE) return;
                        if (asciiValue != wParam) return;
                        if (wParam == VK_CANCEL) return;
                    }
                    // Beyond this point only Ctrl combinations go on. Without Ctrl, a character
                    // key is reported by WM_CHAR alone.
                    if (GetKeyState(VK_CONTROL)>=0) return;
                    if (GetKeyState(VK_SHIFT) < 0) {
                        // With Shift held, use the shifted character from the layout. If there is
                        // none, fall back to the unshifted mapping.
                        lastAscii = shiftedKey(wParam);
                        if (lastAscii == 0)
                            lastAscii = mapKey;
                    } else {
                        lastAscii = CharLower((short)mapKey);
                    }
                    /*
                    * In Europe, Ctrl+Alt+Q generates '@'.  Since
                    * this combination is ambiguous, ignore it.
                    */                       
                    if (lastAscii == '@') return;
                    // Fold the letter into its control code, so Ctrl+A reports character 1. This
                    // matches what Windows delivers for other control characters.
                    lastAscii = controlKey(lastAscii);
                }
    
                if (translateKeyState(wParam, lParam)) {
                    fireKeyEvent(keyCode, character,        
                                        getKeyModifiers(true, lastKey),
                                        true, this, m);    
                }
            }

            /// <summary>
            /// Reports the character from WM_CHAR, using the key code left behind by the preceding
            /// WM_KEYDOWN. The modifiers are read live from the keyboard.
            /// </summary>
            private void handleWM_CHAR(Message m) {
                int wParam = (int)(m.WParam.ToInt64() & (Int64) 0xFFFFFFFFL);
                long lParam = m.LParam.ToInt64();

                /*
                 * DBCS lead bytes are skipped on non-Unicode platforms.
                 */
                if (!IsUnicode && IsDBLocale) {
                
                     sbyte i = (sbyte)(wParam & 0xFF);
                     if (IsDBCSLeadByte(i)) return;
                }
                // A zero character is still a real key. lastNull makes translateKeyState report it
                // instead of treating 0 as "nothing".
                lastAscii = wParam;
                lastNull = lastAscii == 0;
                if (translateKeyState(wParam, lParam)) {
                    fireKeyEvent(keyCode, character,        
                                 getKeyModifiers(true, lastKey),
                                 true, this, m);    
                }
            }

            /// <summary>
            /// Turns WM_KEYUP into a key-up event using the same mapping rules as key-down. After
            /// firing it clears the shared state so the next key starts fresh.
            /// </summary>
            protected internal virtual void handleWM_KEYUP(Message m) {
                int wParam = (int)(m.WParam.ToInt64() & (Int64) 0xFFFFFFFFL);
                long lParam = m.LParam.ToInt64();

                int keyMap;
                // On CE, MapVirtualKey is not used. Only the whitespace and editing keys get a
                // character, and every other key is treated as virtual.
                if (IsWinCE) {
                    switch (wParam) {
                        case VK_BACK:       keyMap = VK_BACK;   break;
                        case VK_RETURN:     keyMap = VK_RETURN; break;
                        case VK_DELETE:     keyMap = 0x7F;      break; // DEL
                        case VK_ESCAPE:     keyMap = 27;        break; // ESC
                        case VK_TAB:        keyMap = VK_TAB;    break;
                        default:
                            keyMap = 0;
                            break;
                    }
                } else {
                    keyMap = MapVirtualKey(wParam, 2);
                }
                if (IsWinNT) {
                    if ((keyMap & 0x80000000) != 0) return;
                } else {
                    if ((keyMap & 0x8000) != 0) 
                        return;
                }
                if (!lastDead) {
                    lastVirtual = (keyMap == 0) || (numpadKey(wParam)!=0);
                    if (lastVirtual)
                        lastKey = wParam;
                    else {
                        if (wParam == VK_CANCEL)
                            lastVirtual = true;
                        // A character key whose down event set no key code has nothing to release.
                        // The state is cleared and nothing is fired.
                        if (lastKey == 0) {
                            lastAscii = 0;
                            lastNull = lastDead = false;
                            return;
                        }
                    }

                    if (translateKeyState(wParam, lParam)) {
                        fireKeyEvent(keyCode, character,        
                                     getKeyModifiers(false, lastKey),
                                     false, this, m);    
                    }
    
                    // Clearing here keeps a later WM_CHAR from reusing this key's code.
                    lastKey = lastAscii = 0;
                    lastVirtual = lastNull = false;
                }
            }

            /// <summary>
            /// Insets the image area by the border thickness on every side. The border strip is
            /// where the highlight is drawn. Example: a 514x514 pane with a border of 2 gives image
            /// bounds (2, 2, 510, 510). If the pane is too small, each dimension falls back to 1
            /// rather than 0 or a negative value.
            /// </summary>
            private void updateImageAreaLocation() {
                if (imageArea == null || imageArea.IsDisposed)
                    return;
                System.Drawing.Size orgSize = this.Size;
                if (orgSize.Height > (owner.getBorderThickness()*2))
                    orgSize.Height -= owner.getBorderThickness()*2;
                else
                    orgSize.Height = 1;

                if (orgSize.Width > (owner.getBorderThickness()*2))
                    orgSize.Width -= owner.getBorderThickness()*2;
                else
                    orgSize.Width = 1;
                
                // move the highlight around correctly
                System.Drawing.Rectangle imgBounds = new System.Drawing.Rectangle(owner.getBorderThickness(), owner.getBorderThickness(), orgSize.Width, orgSize.Height);
                    
                // do not laydown if we don't need to - prevents flickering
                // because of flushing graphics system!
                if (!imgBounds.Equals(imageArea.Bounds))
                    imageArea.Bounds = imgBounds;
            }
            
            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent() {
                this.SuspendLayout();

                // 
                // imageArea
                // 
                imageArea = new ImageArea(this);
                imageArea.BackColor = System.Drawing.Color.Black;
                imageArea.Name = "imageArea";
                imageArea.TabIndex = 0;
                // 
                // FormsProjection
                // 
                this.BackColor = System.Drawing.Color.Gray;
                this.Controls.Add(this.imageArea);
                this.Name = "FormsProjection";
                this.Size = new System.Drawing.Size(514, 514);

                ControlStyles cs = ControlStyles.ContainerControl;
                if (this.GetStyle(cs))
                {
                    cs |= ControlStyles.ContainerControl | ControlStyles.EnableNotifyMessage;
                    this.SetStyle(cs, true);
                    this.UpdateStyles();
                }

                // we're not selected by default and neither are we decorated.
                unselect();

                // show the image point.
                this.updateImageAreaLocation();
                this.ResumeLayout(false);
            }

            /// <summary>
            /// The exact key combinations tested first, and the four arrow keys, are never passed
            /// to the base dialog handling. They reach the control as ordinary keys instead of
            /// moving focus between controls.
            /// </summary>
            protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData) {
                // It's my understanding there shouldn't be any problems in blocking arrow keys,
                // since we don't need them for anything.
                bool flag2;
                if (keyData.Equals(Keys.LButton | Keys.MButton | Keys.Space | Keys.Shift)) {
                    flag2 = true;
                    return (!flag2 && base.ProcessDialogKey(keyData)) ? true : false;
                }
                if (keyData.Equals(Keys.RButton | Keys.MButton | Keys.Space | Keys.Shift)) {
                    flag2 = true;
                    return (!flag2 && base.ProcessDialogKey(keyData)) ? true : false;
                }
                if (keyData.Equals(Keys.LButton | Keys.RButton | Keys.MButton | Keys.Space |
                                    Keys.Shift)) {
                    flag2 = true;
                    return (!flag2 && base.ProcessDialogKey(keyData)) ? true : false;
                }
                if (keyData.Equals(Keys.Back | Keys.Space | Keys.Shift))
                {
                    flag2 = true;
                    return (!flag2 && base.ProcessDialogKey(keyData)) ? true : false;
                }
                else flag2 = keyData.Equals(Keys.Left) || keyData.Equals(Keys.Right) || keyData.Equals(Keys.Up) || keyData.Equals(Keys.Down);
                return (!flag2 && base.ProcessDialogKey(keyData)) ? true : false;
            }

            /// <summary>
            /// Left empty on purpose. Automatic scaling must not resize or repaint the pane,
            /// because that would restyle the display attached to the native window.
            /// </summary>
            protected override void ScaleCore(float dx, float dy) {
                // don't pass on the scale, since it will
                // force repainting of the controls whenever
                // Windows pane is resized and thus will
                // cause a devastating restyle of the display
                // which is inapproprate and indeed refreshes
                // an _existing_ IS Monitor window...
            }

            /// <summary>
            /// The image area is re-inset before listeners hear of the resize, so their geometry
            /// queries already see the new bounds.
            /// </summary>
            protected override void OnResize(System.EventArgs e) {
                base.OnResize(e);
                
                this.updateImageAreaLocation();
                fireActionEvent(lornevia.imaging.viewer.events.ActionEvent.RESIZE, this, e);
            }

            /// <summary>
            /// Focus given to the pane is forwarded to the image area, which is the control that
            /// takes key input and raises the focus events.
            /// </summary>
            protected override void OnGotFocus(System.EventArgs e) {
                base.OnGotFocus(e);
                this.focus();
            }

            protected override void OnNotifyMessage(Message m) {
                switch (m.Msg) {
                    // MBUTTONDOWN - single mouse click
                    case WM_MBUTTONDOWN:
                        // A press does not include its own button in the modifiers, while the
                        // matching release does. The viewer relies on this pairing to tell which
                        // button changed.
                        fireHighlightMouseEvent(RAW_MOUSE_PRESSED, 
                                    BUTTON2, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    getModifiers(m) & ~MBUTTON_MASK,
                                    this, m);
                        break;
                    // MBUTTONUP
                    case WM_MBUTTONUP:
                        fireHighlightMouseEvent(RAW_MOUSE_RELEASED, 
                                    BUTTON2, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    getModifiers(m) | MBUTTON_MASK,
                                    this, m);
                        break;
                    // MBUTTONDBLCK
                    // add starting MBUTTONDOWN event before the double click
                    case WM_MBUTTONDBLCLK:
                        {
                            // Windows sends a double-click message in place of the second
                            // button-down. A synthetic down is fired first, so listeners see press
                            // and then double-press, as with the first click.
                            Message _m = System.Windows.Forms.Message.Create(m.HWnd, WM_MBUTTONDOWN, m.WParam, m.LParam);
                            fireHighlightMouseEvent(RAW_MOUSE_PRESSED, 
                                        BUTTON2, 
                                        getLParamX(m), 
                                        getLParamY(m),
                                        getModifiers(m) & ~MBUTTON_MASK,
                                        this, _m);
                            fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_DOUBLE_CLICK, 
                                        BUTTON2, 
                                        getLParamX(m), 
                                        getLParamY(m),
                                        getModifiers(m) & ~MBUTTON_MASK,
                                        this, m);
                        }
                        break;

                    // RBUTTONDOWN
                    case WM_RBUTTONDOWN:
                        fireHighlightMouseEvent(RAW_MOUSE_PRESSED, 
                                    BUTTON3, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    getModifiers(m) & ~RBUTTON_MASK,
                                    this, m);
                        break;
                    // RBUTTONUP
                    case WM_RBUTTONUP:
                        fireHighlightMouseEvent(RAW_MOUSE_RELEASED, 
                                    BUTTON3, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    getModifiers(m) | RBUTTON_MASK,
                                    this, m);
                        break;                    
                    // RBUTTONDBLCK
                    // add starting RBUTTONDOWN event before the double click
                    case WM_RBUTTONDBLCLK:
                        {
                            // create a fake RBUTTONDOWN event
                            Message _m = System.Windows.Forms.Message.Create(m.HWnd, WM_RBUTTONDOWN, m.WParam, m.LParam);
                            fireHighlightMouseEvent(RAW_MOUSE_PRESSED, 
                                        BUTTON3, 
                                        getLParamX(m), 
                                        getLParamY(m),
                                        getModifiers(m) & ~RBUTTON_MASK,
                                        this, _m);
                            fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_DOUBLE_CLICK, 
                                        BUTTON3, 
                                        getLParamX(m), 
                                        getLParamY(m),
                                        getModifiers(m) & ~RBUTTON_MASK,
                                        this, m);
                        }
                        break;
                    // LBUTTONDOWN - regular click
                    case WM_LBUTTONDOWN:
                        fireHighlightMouseEvent(RAW_MOUSE_PRESSED, 
                                    BUTTON1, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    getModifiers(m) & ~MK_LBUTTON,
                                    this, m);
                        break;
                    // LBUTTONUP
                    case WM_LBUTTONUP:
                        fireHighlightMouseEvent(RAW_MOUSE_RELEASED, 
                                    BUTTON1, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    getModifiers(m) | MK_LBUTTON,
                                    this, m);
                        break;
                    // LBUTTONDBLCK
                    case WM_LBUTTONDBLCLK:
                        {
                            Message _m = System.Windows.Forms.Message.Create(m.HWnd, WM_LBUTTONDOWN, m.WParam, m.LParam);
                            fireHighlightMouseEvent(RAW_MOUSE_PRESSED, 
                                        BUTTON1, 
                                        getLParamX(m), 
                                        getLParamY(m),
                                        getModifiers(m) & ~MK_LBUTTON,
                                        this, _m);
                            fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_DOUBLE_CLICK, 
                                        BUTTON1, 
                                        getLParamX(m), 
                                        getLParamY(m),
                                        getModifiers(m) & ~MK_LBUTTON,
                                        this, m);
                        }
                        break;

                    // raw mouse move event
                    case WM_MOUSEMOVE: 
                    {
                        int modifiers = getModifiers(m);
                        int type = RAW_MOUSE_MOVED;
                        int button = NOBUTTON;
                        // Any held button turns a move into a drag. When several buttons are held,
                        // the later checks win, so right beats middle and middle beats left.
                        if ((modifiers & (MK_LBUTTON | MBUTTON_MASK | RBUTTON_MASK)) != 0) {
                            type = RAW_MOUSE_DRAGGED;
                            if ((modifiers & MK_LBUTTON) == MK_LBUTTON)
                                button = BUTTON1;
                            if ((modifiers & MBUTTON_MASK) == MBUTTON_MASK)
                                button = BUTTON2;
                            if ((modifiers & RBUTTON_MASK) == RBUTTON_MASK)
                                button = BUTTON3;
                        }
                        fireHighlightMouseEvent(type, 
                                    button, 
                                    getLParamX(m), 
                                    getLParamY(m),
                                    modifiers,
                                    this, m);

                        // WM_MOUSEOVER seems to be always being sent twice
                        // allow firing of the moved event once per hover
                        // event swallowing only (we need to fire the consumed
                        // events still)
                        if (highlightHoverFired) {
                            // Re-arms hover tracking, so each stay over the pane fires at most one
                            // hover. The flag stops a reset on every move when no hover has
                            // happened.
                            ResetMouseEventArgs();
                            highlightHoverFired = false;
                        }
                    }
                    break;

                    // hover event over a window
                    case WM_MOUSEHOVER:
                        fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_HOVERED, 
                                NOBUTTON, 
                                getLParamX(m), 
                                getLParamY(m),
                                getModifiers(m),
                                this, m);
                        
                        // Marks the hover as consumed, so the next move re-arms tracking.
                        highlightHoverFired = true;
                        break;
                }
            }		

            protected override void OnDragDrop(DragEventArgs e) {
                base.OnDragDrop(e);
                fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.DRAG_DROP, 0, 
							e.X, e.Y,
							nativeModifierToModifier(e), this, e);
            }

            protected override void OnMouseEnter(System.EventArgs e) {
                base.OnMouseEnter(e);
                fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_ENTERED, 0, -1, -1, 0, this, e);
            }

            protected override void OnMouseLeave(System.EventArgs e) {
                base.OnMouseLeave(e);
                fireHighlightMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_EXITED, 0, -1, -1, 0, this, e);
            }

            protected override void OnMove(System.EventArgs e) {
                base.OnMove(e);
                fireActionEvent(lornevia.imaging.viewer.events.ActionEvent.MOVE, this, e);
            }


            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
                base.OnPaint(e);
                decorator().decorate();
            }

            /// <summary>
            /// Created lazily on first use and then cached. When the core names no decorator class,
            /// the default forms decorator is used.
            /// </summary>
            public virtual Viewer.Cell.Decorator decorator() {
                if (cellDecorator != null)
                    return cellDecorator;
                String klass = viewerCore.getDecoratorKlass();
                if (klass == null)
                    klass = "lornevia.imaging.viewer.FormsDecorator";
                cellDecorator = (Viewer.Cell.Decorator) ContextBroker.construct(klass, new Object[] { this });
                return cellDecorator;
            }

            /// <summary>
            /// Dropping the cache forces the next decorator() call to build a new decorator under
            /// the current context. It is used immediately, so the pane is redrawn at once.
            /// </summary>
            public virtual void resetDecorator() {
                // subsequent request of the decorator for this cell will cause
                // a new one (with new context) to be request. used when
                // changing viewing contexts.
                cellDecorator = null;
                this.decorator().decorate();
            }
            
            /// <summary>
            /// Local class for server side component.
            /// </summary>
            private class ImageArea : Control {
                /// <summary>
                /// The image area is the native target of the screen window. Its handle events keep
                /// that binding current.
                /// </summary>
                private bool hoverFired;
                private short delta;
                private FormsWindowing.Pane pane;
            
                public ImageArea(FormsWindowing.Pane pane) {
                    this.pane = pane;
                    if (pane == null)
                        ObjectImpl.getClass(pane);
                    this.hoverFired = false;
                    this.delta = 0;
                    ControlStyles cs = ControlStyles.UserPaint;
                    if (this.GetStyle(cs))
                    {
                        cs |=
                            ControlStyles.UserPaint |
                            ControlStyles.Selectable | 
                            ControlStyles.AllPaintingInWmPaint | 
                            ControlStyles.EnableNotifyMessage;

                        this.SetStyle(cs, true);
                        this.UpdateStyles();
                    }
                }
      
                /// <summary>
                /// A new handle is pushed to the screen window as soon as it exists.
                /// </summary>
                protected override void OnHandleCreated(System.EventArgs e) {
                    base.OnHandleCreated(e);
                    // update the screen peer!
                    // reconnect if there is a valid handle.
                    pane.updateSw();
                }
    
                protected override void OnHandleDestroyed(System.EventArgs e) {
                    base.OnHandleDestroyed(e);
                    // update the screen peer!
                    // disconnect handle
                    pane.updateSw();
                }
        
                /// <summary>
                /// The redraw comes before the event, so listeners see the pane already decorated
                /// for focus.
                /// </summary>
                protected override void OnGotFocus(System.EventArgs e) {
                    base.OnGotFocus(e);
                    pane.decorator().decorate();
                    pane.fireActionEvent(lornevia.imaging.viewer.events.ActionEvent.GET_FOCUS, pane, e);
                }

                protected override void OnLostFocus(System.EventArgs e) {
                    base.OnLostFocus(e);
                    pane.decorator().decorate();
                    pane.fireActionEvent(lornevia.imaging.viewer.events.ActionEvent.LOSE_FOCUS, pane, e);
                }

                /// <summary>
                /// The image area's messages are the viewer's mouse events, in cell coordinates, with
                /// the pane's press/release pairing of the button in the modifiers; its key messages
                /// go to the pane's key handlers.
                /// </summary>
                protected override void OnNotifyMessage(Message m) {
                    int button = NOBUTTON, mask = 0;
                    switch (m.Msg) {
                        case WM_LBUTTONDOWN: case WM_LBUTTONUP: case WM_LBUTTONDBLCLK:
                            button = BUTTON1; mask = MK_LBUTTON; break;
                        case WM_MBUTTONDOWN: case WM_MBUTTONUP: case WM_MBUTTONDBLCLK:
                            button = BUTTON2; mask = MBUTTON_MASK; break;
                        case WM_RBUTTONDOWN: case WM_RBUTTONUP: case WM_RBUTTONDBLCLK:
                            button = BUTTON3; mask = RBUTTON_MASK; break;
                    }
                    switch (m.Msg) {
                        case WM_LBUTTONDOWN: case WM_MBUTTONDOWN: case WM_RBUTTONDOWN:
                            pane.fireMouseEvent(RAW_MOUSE_PRESSED, button, pane.getLParamX(m), pane.getLParamY(m),
                                                pane.getModifiers(m) & ~mask, pane, m);
                            break;
                        case WM_LBUTTONUP: case WM_MBUTTONUP: case WM_RBUTTONUP:
                            pane.fireMouseEvent(RAW_MOUSE_RELEASED, button, pane.getLParamX(m), pane.getLParamY(m),
                                                pane.getModifiers(m) | mask, pane, m);
                            break;
                        // a press (as the button-down the double click stands for) before the double click
                        case WM_LBUTTONDBLCLK: case WM_MBUTTONDBLCLK: case WM_RBUTTONDBLCLK:
                            pane.fireMouseEvent(RAW_MOUSE_PRESSED, button, pane.getLParamX(m), pane.getLParamY(m),
                                                pane.getModifiers(m) & ~mask, pane,
                                                System.Windows.Forms.Message.Create(m.HWnd, m.Msg - 2, m.WParam, m.LParam));
                            pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_DOUBLE_CLICK, button,
                                                pane.getLParamX(m), pane.getLParamY(m), pane.getModifiers(m) & ~mask, pane, m);
                            break;
                        // a drag with the held button (right before middle before left), else a move
                        case WM_MOUSEMOVE: {
                            int modifiers = pane.getModifiers(m);
                            button = (modifiers & RBUTTON_MASK) != 0 ? BUTTON3 : (modifiers & MBUTTON_MASK) != 0 ? BUTTON2
                                : (modifiers & MK_LBUTTON) != 0 ? BUTTON1 : NOBUTTON;
                            pane.fireMouseEvent(button == NOBUTTON ? RAW_MOUSE_MOVED : RAW_MOUSE_DRAGGED, button,
                                                pane.getLParamX(m), pane.getLParamY(m), modifiers, pane, m);
                            // a move after a hover re-arms hover tracking (one hover a stay)
                            if (hoverFired) {
                                ResetMouseEventArgs();
                                hoverFired = false;
                            }
                            break;
                        }
                        // no hover while a button is held (Mono posts one after any half second's rest of the
                        // pointer, also in a press): no phase of the pressed tool takes it, so it ended the
                        // tool's hold on the drag that followed
                        case WM_MOUSEHOVER:
                            if ((pane.getModifiers(m) & (MK_LBUTTON | MBUTTON_MASK | RBUTTON_MASK)) != 0)
                                break;
                            pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_HOVERED, NOBUTTON,
                                                pane.getLParamX(m), pane.getLParamY(m), pane.getModifiers(m), pane, m);
                            hoverFired = true;
                            break;
                        // the wheel's delta (high word of wParam) builds up to whole notches of 120, each
                        // a wheel event (up for a turn away from the user), at the pointer (lParam has it
                        // on the screen under Windows, on the window under Mono)
                        case WM_MOUSEWHEEL: {
                            System.Drawing.Point p = PointToClient(Control.MousePosition);
                            delta += (short)(m.WParam.ToInt64() >> 16);
                            for (; delta >= 120; delta -= 120)
                                pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_WHEEL_UP, NOBUTTON,
                                                    p.X, p.Y, pane.getModifiers(m), pane, m);
                            for (; delta <= -120; delta += 120)
                                pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_WHEEL_DOWN, NOBUTTON,
                                                    p.X, p.Y, pane.getModifiers(m), pane, m);
                            break;
                        }
                        case WM_KEYDOWN:
                            pane.handleWM_KEYDOWN(m);
                            break;
                        case WM_CHAR:
                            pane.handleWM_CHAR(m);
                            break;
                        case WM_KEYUP:
                            pane.handleWM_KEYUP(m);
                            break;
                    }
                }

                /// <summary>
                /// A press whose button came up while it was handled (a menu it opened, with a message loop of its
                /// own, took the release) gets that release here: else the viewer kept the pressed interactor as the
                /// pointer's, a press pending (later wheel turns, drags and presses went to it), and the area the
                /// capture Mono takes once the press's handlers have run.
                /// </summary>
                protected override void WndProc(ref Message m) {
                    MouseButtons button = m.Msg == WM_LBUTTONDOWN ? MouseButtons.Left : m.Msg == WM_RBUTTONDOWN ? MouseButtons.Right
                        : m.Msg == WM_MBUTTONDOWN ? MouseButtons.Middle : MouseButtons.None;
                    bool held = button != MouseButtons.None && (Control.MouseButtons & button) != 0;
                    base.WndProc(ref m);
                    if (held && (Control.MouseButtons & button) == 0 && !IsDisposed) {
                        Message up = Message.Create(m.HWnd, m.Msg + 1, (IntPtr)(m.WParam.ToInt64() & ~(MK_LBUTTON | MK_RBUTTON | MK_MBUTTON)), m.LParam);
                        base.WndProc(ref up);
                    }
                }

                protected override void OnDragDrop(DragEventArgs e) {
                    base.OnDragDrop(e);

			        pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.DRAG_DROP, 0, 
							e.X, e.Y,
							pane.nativeModifierToModifier(e), pane, e);
                }

                protected override void OnMouseEnter(System.EventArgs e) {
                    base.OnMouseEnter(e);
                    // mouseInside follows the image area and not the border. It is set before the
                    // redraw, so the decorator sees the new hover state.
                    pane.mouseInside = true;
                    pane.decorator().decorate();
                    pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_ENTERED, 0, -1, -1, 0, pane, e);
                }

                protected override void OnMouseLeave(System.EventArgs e) {
                    base.OnMouseLeave(e);
                    pane.mouseInside = false;
                    pane.decorator().decorate();
                    pane.fireMouseEvent(lornevia.imaging.viewer.events.MouseEvent.MOUSE_EXITED, 0, -1, -1, 0, pane, e);
                }
            }      
        }
        
        /// <summary>
        /// Preliminary class to hide the inset handling for the page.
        /// Handles server/client side to add/remove as appropriate.
        /// At present only server side is handled since there is no
        /// current specification for PLET on .Net
        /// </summary>
        public class FormInsetSite : InsetSite {
            /// <summary>
            /// The control that currently hosts the inset. The Resize handler stays subscribed to
            /// this control and to no other.
            /// </summary>
            private Control parent;
            private bool isVisible;
            private FormsWindowing owner;
    
            /// <summary>
			/// The FormInsetSite constructor
			/// </summary>
            public FormInsetSite(FormsWindowing owner, ContextAspectFactory context, DataSet ds, Windowing win) : base(context, ds, win) {
                this.owner = owner;
                if (owner == null)
                    ObjectImpl.getClass(owner);
            }

            /// <summary>
            /// Unhooks the resize handler and takes the inset out of its host. It is safe to call
            /// when neither is set.
            /// </summary>
            public override void dispose() {
                if (parent != null)
                    parent.Resize -= new System.EventHandler(this.controlResize);
                if (control != null) {
                    Control ctrl = (Control)control;
                    if (ctrl.Parent != null && ctrl.Parent.Controls.Contains(ctrl))
                        ctrl.Parent.Controls.Remove(ctrl);
                }
            }

            /// <summary>
            /// Valid means a non-null Control that is not being disposed.
            /// </summary>
            public override bool isControlValid(Object obj) {
                bool cond = true;
                bool flag = false;
                Control c;
                if (obj != null && obj is Control) {
                    c = (Control)obj;
                    flag = (c.Disposing != cond) ? true : false;
                }
                return flag;
            }
        
            /// <summary>
            /// The visibility is recorded as well, so a later resize keeps it through ensure().
            /// </summary>
            public override void setControlVisible(Object obj, bool visible) {
                if (obj != null && obj is Control) {
                    this.isVisible = visible;
                    ((Control)obj).Visible = this.isVisible;
                }
            }
        
            /// <summary>
            /// Saves the current visibility before hiding, so ensure() can restore it after
            /// placement.
            /// </summary>
            public override void prepareNewInset() {
                // hide the control
                if (control != null) {
                    Control ctrl = (Control)control;
                    this.isVisible = ctrl.Visible;
                    ctrl.Visible = false;
                }
            }
        
            /// <summary>
            /// When the inset's host changes, the handler moves from the old host to the new one. A
            /// handler built fresh from the same method still removes the old subscription.
            /// </summary>
            public override void resize(Object o) {
                Control ctrl = (Control)control;
                Control cont = isControlValid(control) ? ctrl.Parent : null;
                if ((parent == null && cont != null) || (parent != null && cont == null) ||
                    (parent != null && cont != null && !cont.Equals(parent))) {
                    // detach the control
                    if (parent != null)
                        parent.Resize -= new System.EventHandler(this.controlResize);
                    parent = cont;
                    if (parent != null)
                        parent.Resize += new System.EventHandler(this.controlResize);
                }
                if (parent != null) {
                    // The inset bounds are computed within the host's client area and then
                    // applied.
                    java.awt.Rectangle rc = getBounds(new java.awt.Rectangle(parent.ClientRectangle.Left, parent.ClientRectangle.Top, parent.ClientRectangle.Width, parent.ClientRectangle.Height));
                    ctrl.SetBounds(rc.x, rc.y, rc.width, rc.height);
                    ensure();
                }
            }

            private void controlResize(Object sender, System.EventArgs e) {
                this.resize(e);
            }

            /// <summary>
            /// Restores the saved visibility and raises the inset above the image area, so it is
            /// not hidden behind its siblings.
            /// </summary>
            private void ensure() {
                if (isControlValid(control)) {
                    Control ctrl = (Control)control;
                    ctrl.Visible = this.isVisible;
                    ctrl.BringToFront();
                    ctrl.Invalidate();
                }
            }
        }
    } // end of class FormsWindowing
} // end of namespace lornevia.imaging.viewer
