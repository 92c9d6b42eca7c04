using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Component.FPSServiceEx.Models.Native
{
    /// <summary>
    /// Members before JS_TO_CORTEX number from 0 by position and must stay in order, since the
    /// sender and receiver agree on these numbers; the last five start at 100 and run up to NONE.
    /// </summary>
    public enum eFPSEvent
    {
        SCREEN_CAPTURE, // G1 - SCREEN CAPTURE
        SCREEN_CAPTURE_WINDOWED, // G1 - SCREEN CAPTURE WINDOWED
        VIDEO_RECORD,
        VIDEO_RECORD_STOP,
        STREAMING,
        STREAMING_STOP,
        WINDOWED_REGION, // GIVE PARAMETERS
        FPS, // FPS - On Off
        WEBCAM, // WEBCAM - ON OFF

        // Settings for the Screen Capture / Video Recording Hotkeys - F11, F12, etc - Key Mapping Enums are in winuser.h, specifically the list under "Virtual-Key Codes"
        // Alt - 18,
        // Ctrl - 17,
        // Shift - 16
        SET_SCREEN_CAPTURE_HOTKEY, // ONLY USED WHEN OPENNING NEW GAME - Store the key and modifiers (eg, Ctrl+Alt+F + Key) that the user sets for the screen capture. This will be the same for each game when it launches
        SET_SCREEN_CAPTURE_WINDOWED, // WINDOWED - ONLY USED WHEN OPENNING NEW GAME
        SET_VIDEO_RECORD_HOTKEY, // ONLY USED WHEN OPENNING NEW GAME - Store the key and modifiers (eg, Ctrl+Alt+F + Key) that the user sets for Video Recording. This will be the same for each game when it launches
        SET_RECORD_AUDIO,
        SET_STREAMING_HOTKEY, // ONLY USED WHEN OPENNING NEW GAME - Store the Key that the user has set for Publish Hotkey

        /// <summary>
        /// Explicitly 100, so adding a hotkey member above cannot push these values upward.
        /// </summary>
        JS_TO_CORTEX = 100,
        FPS_TO_CORTEX,
        PID_AND_PATH,
        GAME_DETACH,
        NONE
    }

    /// <summary>
    /// Field order, Pack = 1 and the fixed string sizes set the byte layout and must match the
    /// native struct on the other side of the pipe exactly; any added, removed or reordered field
    /// breaks the message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct AppletPipeData
    {
        /// <summary>
        /// A single byte holding an eFPSEvent value; every current member, NONE included, fits
        /// below 256.
        /// </summary>
        public Byte protocol; // The type of event - use the above enums eFPSEvent
        public UInt32 pId; // Process id of the game that the Hotkey is being pressed from
        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so both ends must run with
        /// the same bitness for the later offsets to line up.
        /// </summary>
        public IntPtr webcamWnd; // Used for Webcam HWND - if there is no webcam, this param will be null - can cast/parse it when it is received.
        public Int32 x; // Used for Windowed screen capture - x, y, width, height
        public Int32 y;
        public Int32 width;
        public Int32 height;
        /// <summary>
        /// Fixed 260 UTF-16 characters; longer strings are cut to fit, with the last slot kept for
        /// the terminator.
        /// </summary>
        [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string picPath;  // Will be used for PIC path capture

        public UInt32 key;
        public Int32 ctrl;
        public Int32 alt;
        public Int32 shift;

        /// <summary>
        /// I1 marshals the bool as one byte instead of the default four-byte Win32 BOOL, matching a
        /// native one-byte bool.
        /// </summary>
        [field: MarshalAs(UnmanagedType.I1)]
        public bool windowedFlag;  // Whether we're in windowed mode

        [field: MarshalAs(UnmanagedType.I1)]
        public bool recordAudioFlag;

        [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string type;  // png / jpg etc

        /// <summary>
        /// 1024 characters at most, so longer JSON settings arrive truncated.
        /// </summary>
        [field: MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string setting;  // To store the driver settings in Json format.

    };
}
