// Stand-in for the Unity engine's Application, SystemInfo, Screen, Input and Resources: the machine the game runs on,
// a fixed 1280x720 screen and an idle mouse. Nothing opens, quits or loads from disk.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public static class Application
    {
        /// <summary>Stand-in only: every URL the game asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Stand-in only: set once the game has called Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Stand-in only: called when the game calls Quit (the player ends its run here).</summary>
        public static Action QuitHandler;

        /// <summary>The build named by the environment variable UNITY_PLATFORM (e.g. Android), else the player build for the machine this runs on.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform target;
                if (Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out target))
                {
                    return target;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return RuntimePlatform.OSXPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string productName => "Tongits Wars";

        public static string identifier => "com.example.tongitswars";

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
            QuitHandler?.Invoke();
        }

        /// <summary>Stand-in only: forgets opened URLs and quit requests.</summary>
        public static void Reset()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
        }
    }

    public static class SystemInfo
    {
        /// <summary>From the environment variable UNITY_DEVICE_ID, else a fixed stand-in id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                return string.IsNullOrEmpty(id) ? "standin-device-0001" : id;
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class Screen
    {
        public static int width => 1280;

        public static int height => 720;

        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static bool fullScreen { get; set; }
    }

    /// <summary>No one touches the screen: the mouse rests at the origin with no button down.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public static class Resources
    {
        /// <summary>There is nothing to unload: the operation is finished at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }
    }
}
