// Stand-in for the game engine's runtime services (UnityEngine): maths types, time, logging,
// the data folder, PlayerPrefs, Resources, camera capture to PNG, audio, materials and the
// character controller, reduced to what the scripts call. No rendering, physics or sound output.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public float this[int axis]
		{
			get { return axis == 0 ? x : axis == 1 ? y : z; }
			set { if (axis == 0) x = value; else if (axis == 1) y = value; else z = value; }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return ToString("F1"); }
		public string ToString(string format) { return string.Format("({0}, {1}, {2})", x.ToString(format), y.ToString(format), z.ToString(format)); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }

		public static float SmoothStep(float from, float to, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			t = t * t * (3f - 2f * t);
			return from + (to - from) * t;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		/// <summary>
		/// NextDouble never returns 1, whereas Unity's value can be exactly 1.0 as well as 0.0.
		/// </summary>
		public static float value { get { return (float)random.NextDouble(); } }
	}

	public static class Debug
	{
		public static void Log(object message, Object context = null) { Write("", message, context); }
		public static void LogWarning(object message, Object context = null) { Write("Warning: ", message, context); }
		public static void LogError(object message, Object context = null) { Write("Error: ", message, context); }

		static void Write(string level, object message, Object context)
		{
			Console.WriteLine(context == null ? level + message : string.Format("{0}{1} ({2})", level, message, context.name));
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer, whatever machine runs it, whereas Unity reports the actual platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>The folder named by BLOCK_DATA_PATH, else one under the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				return Environment.GetEnvironmentVariable("BLOCK_DATA_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".blockgame");
			}
		}
	}

	/// <summary>Kept in a file in persistentDataPath, so saved progress survives a restart.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Every set rewrites the whole file at once, whereas Unity keeps changes in memory
			// until Save is called or the application quits.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue) { return HasKey(key) ? int.Parse(Values[key]) : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key) { return HasKey(key) ? Values[key] : ""; }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>Text files under the program's Resources folder, found without their extension.</summary>
	public static class Resources
	{
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static TextAsset Read(string file)
		{
			return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
		}

		public static Object Load(string path)
		{
			string folder = Path.Combine(Root, Path.GetDirectoryName(path));
			// Whatever its type, the first file with that name is read as text into a TextAsset.
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : Read(file);
		}

		public static Object[] LoadAll(string path, Type type)
		{
			string folder = Path.Combine(Root, path);
			// The type argument is ignored, so every file in the folder comes back as a TextAsset,
			// sorted by path, whereas Unity returns only assets of the requested type.
			return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).Select(Read).ToArray() : new Object[0];
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Debug.Log("Playing " + clip, this);
		}

		public void Stop() { isPlaying = false; }
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float value) ? value : 0f; }
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Behaviour
	{
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position = transform.position + motion;
			// Moves by the full motion with no collision test and always reports no contact,
			// unlike Unity's controller, which stops at colliders.
			return CollisionFlags.None;
		}
	}

	public static class Gizmos
	{
		/// <summary>Editor drawing: nothing to do here.</summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public enum TextureFormat { RGB24 }

	public class RenderTexture : Object
	{
		public static RenderTexture active;
		public readonly int width, height;
		internal readonly Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
	}

	public class Camera : Behaviour
	{
		public float aspect = 1.6f;
		public Color backgroundColor;
		public RenderTexture targetTexture;

		/// <summary>No scene is drawn: the target is filled with the background colour.</summary>
		public void Render()
		{
			Array.Fill(targetTexture.pixels, backgroundColor);
		}
	}

	public class Texture2D : Object
	{
		readonly int width, height;
		readonly Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			for (int y = 0; y < source.height; y++)
			{
				for (int x = 0; x < source.width; x++)
				{
					pixels[(destY + y) * width + destX + x] = rt.pixels[((int)source.y + y) * rt.width + (int)source.x + x];
				}
			}
		}

		/// <summary>An 8-bit RGB PNG, rows from the top, each with filter type 0.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color c = pixels[y * width + x];
						z.Write(new[] { Channel(c.r), Channel(c.g), Channel(c.b) });
					}
				}
			}
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 2;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Channel(float value)
		{
			return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255);
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			byte[] number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			png.Write(number);
			png.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			png.Write(number);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
