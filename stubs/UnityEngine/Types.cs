// Stand-in for the Unity engine's value types, random numbers, time, logging, audio and paths (not the engine):
// only what the game calls.
using System;
using System.IO;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static bool operator ==(Vector2 a, Vector2 b) {
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vector2 a, Vector2 b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Vector2 && this == (Vector2) other;
		}

		public override int GetHashCode() {
			return x.GetHashCode() ^ y.GetHashCode() << 2;
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0);

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion {
		public static readonly Quaternion identity = new Quaternion();
	}

	public static class Random {
		static System.Random generator = new System.Random();
		static int current;

		// Setting the seed reseeds the generator, so that a run can be repeated.
		public static int seed {
			get { return current; }
			set { current = value; generator = new System.Random(value); }
		}

		// From min to max - 1; min when max <= min.
		public static int Range(int min, int max) {
			return max <= min ? min : generator.Next(min, max);
		}
	}

	public static class Mathf {
		public static int Clamp(int value, int min, int max) {
			return Math.Max(min, Math.Min(max, value));
		}

		public static int CeilToInt(float f) {
			return (int) Math.Ceiling(f);
		}
	}

	public static class Debug {
		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {
	}

	public class AudioClip : Object {
	}

	// No sound device here: the source keeps what it was asked to play.
	public class AudioSource : Behaviour {
		public bool mute;
		public AudioClip clip;
		public bool isPlaying;
		public AudioClip lastOneShot;

		public void Play() {
			isPlaying = true;
		}

		public void PlayOneShot(AudioClip clip) {
			lastOneShot = clip;
		}
	}

	public static class Application {
		static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ArcadeGame");

		public static string persistentDataPath {
			get { Directory.CreateDirectory(path); return path; }
			set { path = value; }
		}
	}
}
