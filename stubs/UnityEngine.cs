// A plain stand-in for the Unity engine: only the members that the scripts call, and a player loop
// (Player.Frame) that runs one frame at a time in Unity's order. No renderer stands behind it, so
// ReadPixels leaves the pixels blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public record struct Vector3(float x, float y, float z) {
		public static readonly Vector3 up = new Vector3(0, 1, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance (Vector3 a, Vector3 b) => System.Numerics.Vector3.Distance(new(a.x, a.y, a.z), new(b.x, b.y, b.z));
	}

	// Holds the Euler angles; * turns a vector about z, then x, then y, as Unity does.
	public record struct Quaternion(Vector3 euler) {
		public static Quaternion Euler (float x, float y, float z) => new Quaternion(new Vector3(x, y, z));
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 e = q.euler * (MathF.PI / 180);
			v = new Vector3(v.x * MathF.Cos(e.z) - v.y * MathF.Sin(e.z), v.x * MathF.Sin(e.z) + v.y * MathF.Cos(e.z), v.z);
			v = new Vector3(v.x, v.y * MathF.Cos(e.x) - v.z * MathF.Sin(e.x), v.y * MathF.Sin(e.x) + v.z * MathF.Cos(e.x));
			return new Vector3(v.x * MathF.Cos(e.y) + v.z * MathF.Sin(e.y), v.y, v.z * MathF.Cos(e.y) - v.x * MathF.Sin(e.y));
		}
	}

	public record struct Color(float r, float g, float b, float a) {
		public static readonly Color white = new Color(1, 1, 1, 1);
		public static Color Lerp (Color a, Color b, float t) =>
			new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
	}

	public static class Mathf {
		public static float Abs (float f) => Math.Abs(f);
		public static float Clamp (float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static float Cos (float f) => MathF.Cos(f);
		public static float Sin (float f) => MathF.Sin(f);
	}

	public static class Time { public static float time, deltaTime, fixedTime; }

	// The host sets these for one frame.
	public static class Input {
		public static int button = -1;
		public static float scroll;
		public static bool GetMouseButtonDown (int b) => b == button;
		public static float GetAxis (string axis) => axis == "Mouse ScrollWheel" ? scroll : 0;
	}

	public static class Debug { public static void Log (object message) => Console.WriteLine(message); }
	public static class QualitySettings { public static int vSyncCount = 1; }
	public enum RuntimePlatform { WindowsPlayer, WindowsEditor, LinuxPlayer }
	public static class Application {
		public static RuntimePlatform platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
	}
	public enum Space { World }
	public static class Screen { public static int width = 640, height = 480; }
	public static class AudioSettings { public static int outputSampleRate = 44100; }
	public enum TextureFormat { RGB24 }
	public struct Rect { public Rect (float x, float y, float width, float height) { } }
	public record WaitForSeconds(float seconds);
	public class WaitForEndOfFrame { }

	public class Texture2D {
		int width, height;
		byte[] pixels;
		public Texture2D (int width, int height, TextureFormat format, bool mipChain) => (this.width, this.height, pixels) = (width, height, new byte[width * height * 3]);
		public void ReadPixels (Rect source, int destX, int destY) { }
		public byte[] EncodeToJPG (int quality) {
			var stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
			return stream.ToArray();
		}
	}

	public class GameObject {
		List<Component> components = new List<Component>();
		public Transform transform;
		public GameObject () { transform = AddComponent<Transform>(); }
		public T AddComponent<T> () where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent (Type type) {
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Player.components.Add(c);
			return c;
		}
		public Component GetComponent (Type type) => components.Find(type.IsInstanceOfType);
		/// <summary>
		/// A message name that no component defines is skipped silently here. Unity's SendMessage
		/// logs an error by default when no receiver is found.
		/// </summary>
		public void SendMessage (string name) => components.ForEach(c => Player.Call(c, name));
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () where T : Component => (T)gameObject.GetComponent(typeof(T));
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		/// <summary>
		/// The summed angles come back unwrapped, so a full turn reads 360 here. Unity derives
		/// eulerAngles from the quaternion and gives 0 to 360, so a full turn would read 0.
		/// </summary>
		public Vector3 eulerAngles => rotation.euler;
		// Adds to the Euler angles: exact for a turn about the world's y axis.
		public void Rotate (Vector3 by, Space space) => rotation = new Quaternion(rotation.euler + by);
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void StartCoroutine (IEnumerator routine) => Player.Start(routine);
	}

	public class Material { public Color color; }
	public class MeshRenderer : Component { public Material[] materials = { new Material() }; }

	// Plays a clip of mono samples at the output rate.
	public class AudioSource : Component {
		public float[] clip;
		public bool isPlaying;
		int position;
		public void Play () => (position, isPlaying) = (0, true);
		internal void Mix (float[] data, int channels) {
			for (int i = 0; isPlaying && i < data.Length; i += channels, position++) {
				if (!(isPlaying = position < clip.Length)) break;
				for (int c = 0; c < channels; c++) data[i + c] += clip[position];
			}
		}
	}

	public static class Player {
		public const float fixedStep = 0.02f;
		public const int channels = 2;
		public static int frame;
		internal static List<Component> components = new List<Component>();
		class Routine { public IEnumerator e; public int frame; public float until; }
		static List<Routine> routines = new List<Routine>();
		static long samples;

		public static void Reset () {
			components.Clear();
			routines.Clear();
			frame = 0;
			samples = 0;
			Time.time = Time.deltaTime = Time.fixedTime = 0;
		}

		public static void Frame (float deltaTime) {
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.started).ToArray()) {
				b.started = true;
				Call(b, "Start");
			}
			while (Time.fixedTime + fixedStep <= Time.time) {
				Time.fixedTime += fixedStep;
				Send("FixedUpdate");
			}
			Send("Update");
			Resume(false);
			Send("LateUpdate");
			Resume(true);
			long until = (long)(Time.time * AudioSettings.outputSampleRate);
			var data = new float[(until - samples) * channels];
			samples = until;
			foreach (var c in components) (c as AudioSource)?.Mix(data, channels);
			Send("OnAudioFilterRead", data, channels);
			Input.button = -1;
			Input.scroll = 0;
		}

		// Messages are found by name, as Unity does.
		internal static void Call (Component c, string name, params object[] args) => c.GetType().GetMethod(name)?.Invoke(c, args);
		/// <summary>
		/// Call looks up only public methods by name. Unity also delivers messages such as Update,
		/// Start and OnMouseEnter to private methods.
		/// </summary>
		static void Send (string name, params object[] args) {
			foreach (var c in components.ToArray()) Call(c, name, args);
		}

		internal static void Start (IEnumerator e) {
			var r = new Routine { e = e };
			routines.Add(r);
			Step(r);
		}
		static void Step (Routine r) {
			if (!r.e.MoveNext()) {
				routines.Remove(r);
				return;
			}
			r.frame = frame;
			r.until = r.e.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}
		static void Resume (bool endOfFrame) {
			foreach (var r in routines.ToArray()) {
				if ((r.e.Current is WaitForEndOfFrame) == endOfFrame && (endOfFrame || r.frame < frame && Time.time >= r.until)) Step(r);
			}
		}
	}
}
