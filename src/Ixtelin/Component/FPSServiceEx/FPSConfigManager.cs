using Ixtelin.Component.FPSServiceEx.Models.Account;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Settings come from FPSConfig.json beside the program, read on each use so that a change made by the
    /// front end is seen; without the file every setting has its default.
    /// </summary>
    public static class FPSConfigManager
    {
        private static readonly string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FPSConfig.json");

        public static FPSConfig AllConfig
        {
            get
            {
                if (!File.Exists(configPath)) return new FPSConfig();
                return JsonConvert.DeserializeObject<FPSConfig>(File.ReadAllText(configPath)) ?? new FPSConfig();
            }
        }

        public static StreamingAccount GetSelectedStreamingAccount()
        {
            return AllConfig.SelectedStreamingAccount;
        }
    }

    public class FPSConfig
    {
        public CaptureConfig CaptureConfig { get; set; } = new CaptureConfig();
        public StreamingAccount SelectedStreamingAccount { get; set; }
    }

    public class CaptureConfig
    {
        public VideoCaptureConfig VideoCaptureConfig { get; set; } = new VideoCaptureConfig();
    }

    public class VideoCaptureConfig
    {
        public string VideoSaveDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
    }
}
