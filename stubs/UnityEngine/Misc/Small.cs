// Stand-in for Unity's small services (engine host, not rebuilt): gizmos, GL, web requests, VR, ads, analytics, crash reports.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GL
    {
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    // Every request finishes at once with no data, as there is no network here.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; }
        public WWW(string url, WWWForm form) : this(url) { }
        public WWW(string url, byte[] postData) : this(url) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public float uploadProgress => 1f;
        public byte[] bytes => new byte[0];
        public int bytesDownloaded => 0;
        public string text => "";
        public string error => "no network: " + url;
        public Texture2D texture => new Texture2D();
        public AudioClip audioClip => new AudioClip();
        public Dictionary<string, string> responseHeaders => new Dictionary<string, string>();
        public override bool keepWaiting => false;
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
        public void AddField(string fieldName, int i) => fields[fieldName] = i.ToString();
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { }
        public Dictionary<string, string> headers => new Dictionary<string, string>();
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine.VR
{
    public enum VRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand }

    public static class VRSettings
    {
        public static bool enabled;
        public static string loadedDeviceName = "";
        public static float renderScale = 1f;
        public static bool showDeviceView = true;
        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName ?? "";
    }

    public static class VRDevice
    {
        public static bool isPresent => false;
        public static string model => "";
    }

    public static class InputTracking
    {
        public static void Recenter() { }
        public static Vector3 GetLocalPosition(VRNode node) => Vector3.zero;
        public static Quaternion GetLocalRotation(VRNode node) => Quaternion.identity;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
        public string gamerSid;
    }

    // No ad is ever ready; a show request answers Failed at once.
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported => false;
        public static bool isShowing => false;
        public static bool testMode;
        public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; Advertisement.testMode = testMode; }
        public static bool IsReady() => false;
        public static bool IsReady(string placementId) => false;
        public static void Show() => Show(null, null);
        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);
        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Failed);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
    public enum Gender { Male, Female, Unknown }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) => AnalyticsResult.Ok;
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position) => AnalyticsResult.Ok;
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) => AnalyticsResult.Ok;
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) => AnalyticsResult.Ok;
        public static AnalyticsResult SetUserId(string userId) => AnalyticsResult.Ok;
        public static AnalyticsResult SetUserGender(Gender gender) => AnalyticsResult.Ok;
        public static AnalyticsResult SetUserBirthYear(int birthYear) => AnalyticsResult.Ok;
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion = "", string appName = "") { }
    }
}
