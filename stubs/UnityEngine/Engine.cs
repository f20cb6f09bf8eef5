// Stand-in for Unity's engine services: Time, Input, Screen, Application, Resources, TextAsset, Debug, Types,
// Animation, renderers and textures. Time and input are set by the host through Player.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode { None, Escape }
	public enum TextureFormat { RGB24, RGBA32 }
	public enum SystemLanguage { Afrikaans, Arabic, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Player.mouse; } }
		/// <summary>
		/// Only button 0 is ever down here, whereas Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Player.mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Player.mouseUp; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Player.escape; }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 640 by 960, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}

	public static class Application
	{
		static string persistent;

		public static void LoadLevel(int index) { Player.pendingLevel = index; }
		public static void LoadLevel(string name) { Player.pendingLevel = Player.SceneIndex(name); }
		public static int loadedLevel { get { return Player.loadedLevel; } }
		public static void Quit() { Player.quit = true; }
		/// <summary>
		/// The address is only logged, whereas Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[url] " + url); }
		/// <summary>
		/// Both values are fixed here, whereas Unity reports whether it runs in the editor and
		/// whether play mode is on.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				return Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.English;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				if (persistent == null)
					persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Lanroro", "BubblePuppyShooter");
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			set { persistent = value; }
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		// A prefab the host registered under that path, else a TextAsset read from Resources/ beside the program.
		public static Object Load(string path, Type type)
		{
			Object found;
			if (Player.resources.TryGetValue(path, out found))
				return type == typeof(GameObject) || type == typeof(Object) ? found : ((GameObject)found).GetComponent(type);
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
			if (files.Length == 0 || !type.IsAssignableFrom(typeof(TextAsset))) return null;
			TextAsset asset = new TextAsset();
			asset.name = Path.GetFileName(path);
			asset.bytes = File.ReadAllBytes(files[0]);
			return asset;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Player.FindAll(type, false).ToArray(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Player.errors++; Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Player.errors++; Console.WriteLine("Exception: " + exception); }
	}

	public static class Types
	{
		public static Type GetType(string typeName, string assemblyName) { return Type.GetType(typeName + ", " + assemblyName); }
	}

	// Clips play for their length and stop, but for those named in loops; one clip may be queued behind.
	public class Animation : Behaviour
	{
		public string clip = "";
		public float length = 0.5f;
		public string[] loops = new string[0];
		[NonSerialized] string current, queued;
		[NonSerialized] float start;

		void Advance()
		{
			while (current != null && Array.IndexOf(loops, current) < 0 && Time.time - start >= length)
			{
				start += length;
				current = queued;
				queued = null;
			}
		}

		public bool isPlaying { get { Advance(); return current != null; } }
		public bool IsPlaying(string name) { Advance(); return current == name; }
		public bool Play() { return Play(clip); }
		public bool Play(string name) { current = name; queued = null; start = Time.time; return true; }
		/// <summary>
		/// The clip switches at once with no blend, whereas Unity fades the clips into each other
		/// over time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFadeQueued(string name) { if (isPlaying) queued = name; else Play(name); }
		public void Stop() { current = queued = null; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	// No renderer stands behind this texture: it keeps its size and has no pixels to read or encode.
	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}
}
