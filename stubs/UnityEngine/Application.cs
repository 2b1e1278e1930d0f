// Stand-in of Unity's Application, Debug, SystemInfo, Screen and Display for running the game's scripts outside Unity.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        // PERSISTENT_DATA_PATH when set, else a folder of this program under the user's local app data
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string product = Assembly.GetEntryAssembly()?.GetName().Name ?? "UnityPlayer";
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), product);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL to the console, while Unity's Application.OpenURL opens it with
            // the system's default handler.
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            StandIn.Player.Quit();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(null, message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        // the frames of the scripts, without those of the reflection call that ran them
        public static void LogException(Exception exception)
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in exception.ToString().Split('\n'))
            {
                if (!line.Contains("System.Reflection.") && !line.Contains("InvokeStub_"))
                {
                    text.Append(line.TrimEnd('\r')).Append('\n');
                }
            }
            Write("Exception: ", text.ToString().TrimEnd('\n'));
        }

        private static void Write(string prefix, object message)
        {
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class SystemInfo
    {
        private static string _id;

        // stable on one machine: a hash of the machine and user name
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_id == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    _id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return _id;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 in this stub, while Unity's Screen reports the current
        /// size of the screen or window.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };

        public int renderingWidth => Screen.width;

        public int renderingHeight => Screen.height;
    }
}
