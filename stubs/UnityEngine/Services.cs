// Stand-in for the engine's services that the game's scripts call: Application, Time, Input, Screen,
// PlayerPrefs (one JSON file in persistentDataPath), Resources (text assets beside the build),
// Debug (standard error), WWW (the game's server stand-in is a folder the host names, else no
// server answers; the server that hands out unlock codes is not rebuilt and always refuses: no
// answer carries the options' code item), the on-screen keyboard, the camera, colliders and
// raycasts, and the plain device, Android and rendering types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, Escape = 27, KeypadEnter = 271, Menu = 319 }
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage
	{
		Chinese, Danish, Dutch, English, Finnish, French, German, Italian, Japanese,
		Korean, Norwegian, Portuguese, Russian, Spanish, Swedish, Unknown
	}
	public enum TextAnchor { UpperLeft, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerRight }
	public enum TextureFormat { ARGB32 = 5 }
	public enum TouchScreenKeyboardType { Default }
	public enum DeviceType { Desktop }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class AsyncOperation : YieldInstruction { }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		public static string persistentDataPath = "data";
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string unityVersion { get { return "4.6.0"; } }
		public static string loadedLevelName { get { return Engine.loadedLevel; } }
		/// <summary>
		/// Always reports a local network connection, whatever the host's state; Unity reports the
		/// device's actual reachability.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
					case "da": return SystemLanguage.Danish;
					case "fi": return SystemLanguage.Finnish;
					case "sv": return SystemLanguage.Swedish;
					case "de": return SystemLanguage.German;
					case "fr": return SystemLanguage.French;
					case "it": return SystemLanguage.Italian;
					case "es": return SystemLanguage.Spanish;
					case "pt": return SystemLanguage.Portuguese;
					case "ru": return SystemLanguage.Russian;
					case "ja": return SystemLanguage.Japanese;
					case "zh": return SystemLanguage.Chinese;
					case "nl": return SystemLanguage.Dutch;
					case "ko": return SystemLanguage.Korean;
					// Any other language, which Unity would name itself or report as Unknown,
					// comes out as English here.
					default: return SystemLanguage.English;
				}
			}
		}

		public static AsyncOperation LoadLevelAsync(string levelName) { Engine.RequestLevel(levelName); return new AsyncOperation(); }
		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>
		/// Unity opens the address in the system's browser; this stub only prints it to standard
		/// output.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("open url: " + url); }
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
	}

	public static class Time
	{
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.FrameStep; } }
		public static int frameCount { get { return Engine.frame; } }
	}

	public static class Input
	{
		public static bool GetKeyUp(KeyCode key) { return Engine.KeysUp.Contains(key); }
		/// <summary>
		/// Only button 0 can read as held; Unity also reports the right and middle buttons, which
		/// here are always false.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Engine.MouseHeld; }
		public static Vector3 mousePosition { get { return Engine.MousePosition; } }
	}

	public static class Screen
	{
		public static bool fullScreen { get; set; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "host"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int maxTextureSize { get { return 4096; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 1024; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception e)
		{
			Console.Error.WriteLine("Exception: " + e);
			Application.logCallback?.Invoke(e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty, LogType.Exception);
		}

		static void Write(object message, LogType type)
		{
			Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
			Application.logCallback?.Invoke(Convert.ToString(message), string.Empty, type);
		}
	}

	// Kept in memory and written, as one JSON object, to persistentDataPath/PlayerPrefs.json on Save.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
					{
						if (p.Value.ValueKind == JsonValueKind.String) values[p.Key] = p.Value.GetString();
						else values[p.Key] = p.Value.GetInt32();
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>The Resources folder copied beside the build.</summary>
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			// Only a .txt file under Folder is found, always as a TextAsset; Unity loads any asset
			// type from a Resources path, so anything else gives null here.
			string file = Path.Combine(Folder, path + ".txt");
			if (!File.Exists(file)) return null;
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public sealed class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
		public void AddField(string fieldName, int i) { fields[fieldName] = i.ToString(); }
	}

	// A request completes at once: with the file that the server folder holds under the address's
	// last segment, else with the error that no server answered. The unlock code server always
	// refuses: the `code` item of an [options] section is left out of the answer.
	public sealed class WWW
	{
		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		/// <summary>
		/// Unity downloads in the background; here the constructor completes the request, so isDone
		/// is always true.
		/// </summary>
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D textureNonReadable { get { return bytes == null ? null : new Texture2D(1, 1, TextureFormat.ARGB32, false); } }

		public WWW(string url) : this(url, null) { }
		/// <summary>
		/// A request with a form never reads the server folder and always ends with the
		/// unresolved-host error, where Unity would send it as a POST.
		/// </summary>
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			string segment = url.Split('?')[0].TrimEnd('/');
			segment = segment.Substring(segment.LastIndexOf('/') + 1);
			string file = Engine.ServerFolder == null || segment.Length == 0 ? null : Path.Combine(Engine.ServerFolder, segment);
			if (form == null && file != null && File.Exists(file)) bytes = WithoutCode(File.ReadAllBytes(file));
			else error = "Couldn't resolve host '" + (Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.Host : url) + "'";
		}

		// Options are items "key=value" split by ';', the lines of the section joined (NorvitiaNetwork, OnlineOptions).
		static byte[] WithoutCode(byte[] file)
		{
			string text = System.Text.Encoding.UTF8.GetString(file);
			string kept = Regex.Replace(text, @"(?i)(?<=^|[\r\n])(\[[^\r\n]*options[^\r\n]*)((?:(?:\r\n?|\n)(?!\[)[^\r\n]*)*)", m => m.Groups[1].Value + string.Join(";",
				m.Groups[2].Value.Split(';').Select(item => Regex.Replace(item, @"[\r\n]", "").Split('=')[0].Trim() == "code" ? Regex.Replace(item, @"[^\r\n]", "") : item)));
			return kept == text ? file : System.Text.Encoding.UTF8.GetBytes(kept);
		}
	}

	// The on-screen keyboard: opened by the game, finished or cancelled by the host's `type` command.
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Current { get; private set; }
		public string text { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		/// <summary>
		/// Only the starting text is kept; the keyboard type, autocorrection, multiline, secure,
		/// alert and placeholder arguments are ignored.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			Current = new TouchScreenKeyboard { text = text };
			return Current;
		}

		/// <summary>For the host: finishes the open keyboard with the text, or cancels it when text is null.</summary>
		public static bool Finish(string typed)
		{
			if (Current == null || Current.done) return false;
			if (typed == null) Current.wasCanceled = true;
			else Current.text = typed;
			Current.done = true;
			return true;
		}
	}

	public class Camera : Component
	{
		public int pixelWidth { get { return Engine.ScreenWidth; } }
		public int pixelHeight { get { return Engine.ScreenHeight; } }
		/// <summary>World units per screen pixel.</summary>
		public float unitsPerPixel = 1f;

		// The camera looks down +z and is centred on its position.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// Unlike Unity's camera, this maps pixels linearly by unitsPerPixel around the
			// camera's position, ignoring the camera's rotation and any perspective.
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * unitsPerPixel, c.y + (p.y - pixelHeight / 2f) * unitsPerPixel, c.z + p.z);
		}
	}

	public class Collider : Component { }
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, -1);
		}

		// Rays go along z: a box is hit when the origin lies inside its x-y extent, in front of it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			// Only BoxColliders count, and the direction's x and y are ignored; Unity tests every
			// collider type along the full ray.
			foreach (BoxCollider box in Engine.FindAll<BoxCollider>())
			{
				if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 s = box.transform.lossyScale;
				Vector3 centre = box.transform.position + Vector3.Scale(s, box.center);
				Vector3 half = Vector3.Scale(s, box.size) * 0.5f;
				if (Math.Abs(origin.x - centre.x) > Math.Abs(half.x) || Math.Abs(origin.y - centre.y) > Math.Abs(half.y)) continue;
				// Distance along the ray to the box's near face; a box behind the origin is missed.
				float along = direction.z >= 0 ? centre.z - Math.Abs(half.z) - origin.z : origin.z - centre.z - Math.Abs(half.z);
				if (along < -2 * Math.Abs(half.z) || along > distance || along >= best) continue;
				best = along;
				hitInfo = new RaycastHit { collider = box };
			}
			return hitInfo.collider != null;
		}
	}

	public class Renderer : Component
	{
		/// <summary>
		/// Unity gives the bounds of what is drawn; here they are always a zero-size box at the
		/// transform's position.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class Mesh : Object { public Bounds bounds { get; set; } }
	public class MeshFilter : Component { public Mesh sharedMesh { get; set; } }
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
		/// <summary>
		/// Decodes nothing: any non-empty data reports success, where Unity returns false for data
		/// it cannot read as an image.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
	}
	public class Material : Object { public Texture mainTexture { get; set; } }

	// No Java runtime here: creating a Java class fails, as it does off Android.
	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args) { throw new NotSupportedException("Java is not available"); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw new NotSupportedException("Java is not available"); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new NotSupportedException("Java is not available"); }
	}
}

namespace UnityEngine.Cloud.Analytics
{
	// Stand-in for the analytics service: events are written to standard error.
	public enum AnalyticsResult { Ok }

	public static class UnityAnalytics
	{
		public static AnalyticsResult StartSDK(string appId) { return AnalyticsResult.Ok; }
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Console.Error.WriteLine("analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
		{
			Console.Error.WriteLine("analytics: transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}
