// Stand-in for the Unity engine: time, log, screen, application, prefs, input and random numbers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; internal set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Puts "Error: " in front of the kept line, which the tests search Host.Logs for; Unity
		/// logs the message without such a prefix and marks it as an error by its log type.
		/// </summary>
		public static void LogError(object message) { Write("Error: " + message); }

		static void Write(string line)
		{
			Host.Logs.Add(line);
			if (Host.Echo) Console.WriteLine(line);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static bool showCursor { get; set; } = true;
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }

		/// <summary>At the end of the frame the old scene goes and the new one is built.</summary>
		public static void LoadLevel(int index) { Host.RequestLoad(index, null); }
		public static void LoadLevel(string name) { Host.RequestLoad(-1, name); }
	}

	/// <summary>
	/// Kept in memory; Save writes them to the file that Host.PrefsPath names, read back on start.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value) { ints[key] = value; }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in ints) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(Host.PrefsPath, lines);
		}

		internal static void Reload()
		{
			ints.Clear();
			if (!File.Exists(Host.PrefsPath)) return;
			foreach (string line in File.ReadAllLines(Host.PrefsPath))
			{
				int split = line.LastIndexOf('=');
				if (split > 0) ints[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
			}
		}
	}

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly bool[] held = new bool[3];
		static readonly bool[] heldBefore = new bool[3];
		static readonly bool[] down = new bool[3];
		internal static string[] joystickNames = new string[0];

		public static Vector3 mousePosition { get; internal set; }

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetMouseButton(int button) { return held[button]; }

		/// <summary>True only in the frame the button went down.</summary>
		public static bool GetMouseButtonDown(int button) { return down[button]; }

		public static bool anyKey { get { return held[0] || held[1] || held[2]; } }

		public static string[] GetJoystickNames() { return joystickNames; }

		internal static void NextFrame()
		{
			for (int i = 0; i < held.Length; i++)
			{
				down[i] = held[i] && !heldBefore[i];
				heldBefore[i] = held[i];
			}
		}

		internal static void Reset()
		{
			axes.Clear();
			Array.Clear(held, 0, held.Length);
			Array.Clear(heldBefore, 0, held.Length);
			Array.Clear(down, 0, held.Length);
			joystickNames = new string[0];
			mousePosition = Vector3.zero;
		}
	}

	public static class Random
	{
		/// <summary>
		/// Fixed seed 1, here and in Reset, so each run draws the same numbers; Unity seeds its
		/// generator differently at each start.
		/// </summary>
		static System.Random rng = new System.Random(1);

		internal static void Reset() { rng = new System.Random(1); }

		/// <summary>The maximum is excluded; min when max is not above it.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		/// <summary>Both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.magnitude <= 1f) return p;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float m = p.magnitude;
					if (m > 0.01f && m <= 1f) return p / m;
				}
			}
		}
	}
}
