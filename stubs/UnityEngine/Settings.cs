// Stand-in for the engine (UnityEngine): plain, written from how the game calls it.
using System;

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int asyncUploadTimeSlice { get; set; } = 2;
        public static int asyncUploadBufferSize { get; set; } = 16;
        public static bool asyncUploadPersistentBuffer { get; set; } = true;
        public static int vSyncCount { get; set; } = 1;

        /// <summary>
        /// Changes nothing here; in Unity it switches the quality level.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class SystemInfo
    {
        // Settable in the stand-in, so a run can pose as an older device.
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } = Rendering.GraphicsDeviceType.OpenGLES3;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, while in Unity it is true only in the editor and development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Console.WriteLine(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        Null = 4,
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Vulkan = 21
    }
}
