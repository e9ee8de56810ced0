// Stand-in for the Unity engine: Application, whose paths the host sets, and the player's log.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event Action quitting;

        public static string dataPath { get; set; }

        public static string persistentDataPath { get; set; }

        public static RuntimePlatform platform
        {
            // Always the Linux player here, on any machine; Unity reports the platform it actually
            // runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isConsolePlatform
        {
            get { return false; }
        }

        public static SystemLanguage systemLanguage { get; set; }

        public static string productName { get; set; }

        public static string companyName { get; set; }

        public static string version { get; set; }

        public static int targetFrameRate { get; set; }

        public static ThreadPriority backgroundLoadingPriority { get; set; }

        static Application()
        {
            // Unity sets dataPath from the player's install folder; here it follows the working
            // directory, and the host may overwrite it.
            dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data", "BlackMirror_Data");
            persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "GalsaNia", "BlackMirror");
            systemLanguage = SystemLanguage.English;
            productName = "BlackMirror";
            companyName = "GalsaNia";
            version = "1.0";
            backgroundLoadingPriority = ThreadPriority.Normal;
        }

        public static void Quit()
        {
            PlayerLoop.QuitRequested = true;
            if (quitting != null)
            {
                quitting();
            }
        }

        public static void CaptureScreenshot(string filename)
        {
            // Unity saves the rendered frame; here the PNG is of a fresh blank texture sized to
            // the screen, since nothing renders.
            File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(condition);
            }
            else if (type == LogType.Exception)
            {
                Console.Error.WriteLine(stackTrace);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + condition);
            }
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        PS4 = 25,
        XboxOne = 27
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
        Hungarian = 18
    }
}
