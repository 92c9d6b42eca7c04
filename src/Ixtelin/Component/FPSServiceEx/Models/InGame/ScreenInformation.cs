using System.IO;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    /// <summary>
    /// Values are explicit because they are matched against event codes reported by the capture
    /// engine, so renumbering or reordering breaks that mapping.
    /// </summary>
    public enum StreamingEventType
    {
        // File recording has started or ended
        filerecording = 0,
        // Streaming or file recording has stopped
        recstrmstopped = 1,
        // Streaming is starting
        strmstarting = 2,
        // Streaming has started
        strmstarted = 3,
        // Streaming has failed to start. Data is the error Code in string
        // Possible values can be found in the web wiki (http://wiki.xsplitgamecaster.com/doku.php?id=api:event_codes)
        strmfailed = 4,
        // Streaming or recording has connected to the source or stream server
        strmconnected = 5,
        // Streaming has been published on the media server (such as LiveStream.com)
        strmpublished = 6,
        // RTMP connection has been lost, and is now reconnecting
        strmrestarting = 7,
        // Recording has started
        recstarted = 8,
        // XSplit GameCaster fails to load. Data is the error code
        init_exception = 9,
        // The video codec (H264) is unsupported
        unsupported_video_codec = 10,
        // Recording fails given the settings (ex. Bitrate or framerate are higher than what XSplit Gamecaster can encode)
        recfailed = 11,
        // Streaming or recording connection to the source or streaming server has failed
        rtmp_connection_strm = 12,
        // Recording failed. Possibly due to low disk space or permission errors
        diskwritefailure_rec = 13,
        // Streaming or recording failed due to disk failure.
        // This is hardcoded to 50MB of free disk space at most in GameCaster
        diskwritefailure_strm = 14,
        // The specific hardware does not support streaming / recording
        hardware_video_codec_error = 15,
        // RTMP commands sent to the GameCaster server via the API
        rtmpcmd = 16,
        // Sent when RTMP events are occurring
        rtmpError = 17
    }

    /// <summary>
    /// No explicit values, so the numeric value of each action is its position; inserting a member
    /// in the middle shifts every later value for anything that stores or compares them as numbers.
    /// </summary>
    public enum ShortcutKeyType
    {
        /// <summary>
        /// Toggle Show/Hide interface shortcut
        /// </summary>
        ShowHideOverlay,
        /// <summary>
        /// Toggle Show/Hide cursor shortcut
        /// </summary>
        ShowHideCursor,
        /// <summary>
        /// Toggle Show/Hide webcam
        /// </summary>
        ShowHideWebcam,
        /// <summary>
        /// Toggle Show/Hide annotation
        /// </summary>
        ShowHideAnnotation,
        /// <summary>
        /// Toggle Show/Hide fps
        /// </summary>
        ShowHideFps,
        /// <summary>
        /// Toggle Show / Hide twitch chat
        /// </summary>
        ShowHideTwitchChat,
        /// <summary>
        /// Toggle Show / Hide twitch commercial
        /// </summary>
        ShowHideTwitchCommercial,
        /// <summary>
        /// Start talking
        /// </summary>
        StartTalk,
        /// <summary>
        /// Stop talking
        /// </summary>
        StopTalk,
        /// <summary>
        /// Open / Close microphone
        /// </summary>
        OpenCloseMic,
        /// <summary>
        /// Open / Close speaker
        /// </summary>
        OpenCloseSystemAudio,
        /// <summary>
        /// Start / Stop video capture
        /// </summary>
        StartStopVideoCapture,
        /// <summary>
        /// Start / Stop video streaming
        /// </summary>
        StartStopStreaming,
        /// <summary>
        /// Capture image
        /// </summary>
        CaptureImage,
        /// <summary>
        /// Show / Hide BRB
        /// </summary>
        ShowHideBRB
    }
}
