// Stand-in for Unity's small services (engine host, not rebuilt): gizmos, GL, web requests, VR, ads, analytics, crash reports.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    // Every request finishes at once with no data, as there is no network here.
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public WWW(string url) { this.url = url; }
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public byte[] bytes => new byte[0];
        public string text => "";
        public string error => "no network: " + url;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static bool enabled;
        public static string loadedDeviceName = "";
        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName ?? "";
    }

    public static class VRDevice
    {
        public static bool isPresent => false;
    }

    public static class InputTracking
    {
        public static void Recenter() { }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    // No ad is ever ready; a show request answers Failed at once.
    public static class Advertisement
    {
        public static bool IsReady() => false;
        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Failed);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion = "", string appName = "") { }
    }
}
