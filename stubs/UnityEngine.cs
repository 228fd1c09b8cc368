// Stand-in for the Unity engine: only the members the game code calls, and the engine's part.
// Engine calls each behaviour's Awake when it is added and its Start before its first frame, then
// resumes the running coroutines once a frame. No physics: the host places, moves and turns objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;

		public float y;

		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);

		public static Vector3 up => new Vector3(0f, 1f, 0f);

		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public Vector3 normalized => magnitude > 1E-05f ? this / magnitude : zero;

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1E-05f;

		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

		/// <summary>
		/// Equals here is approximate like ==, so Assert.Equal on vectors tolerates tiny drift;
		/// Unity's Equals compares the components exactly.
		/// </summary>
		public override bool Equals(object other) => other is Vector3 v && this == v;

		public override int GetHashCode() => (x, y, z).GetHashCode();

		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	}

	public struct Matrix4x4
	{
		private Vector3 right;

		private Vector3 up;

		private Vector3 forward;

		private Vector3 position;

		public Matrix4x4(Vector3 right, Vector3 up, Vector3 forward, Vector3 position)
		{
			this.right = right;
			this.up = up;
			this.forward = forward;
			this.position = position;
		}

		public Vector3 MultiplyVector(Vector3 v) => right * v.x + up * v.y + forward * v.z;

		public Vector3 MultiplyPoint(Vector3 p) => MultiplyVector(p) + position;
	}

	public class Transform
	{
		public Vector3 position;

		/// <summary>
		/// Plain fields: setting up or forward changes nothing else, whereas Unity's setters rotate
		/// the transform and so move the other axes too.
		/// </summary>
		public Vector3 forward = Vector3.forward;

		public Vector3 up = Vector3.up;

		public Vector3 right => Vector3.Cross(up, forward);

		public Matrix4x4 localToWorldMatrix => new Matrix4x4(right, up, forward, position);

		public Vector3 InverseTransformDirection(Vector3 v) => new Vector3(Vector3.Dot(v, right), Vector3.Dot(v, up), Vector3.Dot(v, forward));
	}

	public class GameObject
	{
		public Transform transform = new Transform();

		public bool activeInHierarchy { get; private set; } = true;

		/// <summary>
		/// Only the flag changes here; Unity also disables the object's behaviours and stops their
		/// coroutines, but this Engine keeps resuming them.
		/// </summary>
		public void SetActive(bool value)
		{
			activeInHierarchy = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			if (component is MonoBehaviour behaviour)
			{
				Engine.Add(behaviour);
			}
			return component;
		}
	}

	public class Component
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(routine);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		public static float time;

		/// <summary>
		/// A fixed 0.1 s step, and time is writable; in Unity both are read-only and deltaTime
		/// varies per frame.
		/// </summary>
		public static float deltaTime = 0.1f;
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public const float Rad2Deg = 57.29578f;

		public static float Min(float a, float b) => Math.Min(a, b);

		public static float Abs(float f) => Math.Abs(f);

		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

		public static float Sin(float f) => (float)Math.Sin(f);

		public static float Cos(float f) => (float)Math.Cos(f);

		public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		/// <summary>
		/// Never returns max, whereas Unity's float Range includes it.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Engine
	{
		private static List<MonoBehaviour> starting = new List<MonoBehaviour>();

		private static Dictionary<IEnumerator, float> running = new Dictionary<IEnumerator, float>();

		public static void Reset()
		{
			starting.Clear();
			running.Clear();
			Time.time = 0f;
		}

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			KeyValuePair<IEnumerator, float>[] resuming = running.ToArray();
			foreach (MonoBehaviour behaviour in starting.ToArray())
			{
				starting.Remove(behaviour);
				Call(behaviour, "Start");
			}
			foreach (KeyValuePair<IEnumerator, float> routine in resuming)
			{
				if (Time.time >= routine.Value)
				{
					Resume(routine.Key);
				}
			}
		}

		public static void Run(float seconds)
		{
			float end = Time.time + seconds - 0.001f;
			while (Time.time < end)
			{
				Frame();
			}
		}

		internal static void Add(MonoBehaviour behaviour)
		{
			Call(behaviour, "Awake");
			starting.Add(behaviour);
		}

		internal static void Resume(IEnumerator routine)
		{
			if (!routine.MoveNext())
			{
				running.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			running[routine] = wait == null ? 0f : Time.time + wait.seconds;
		}

		private static void Call(MonoBehaviour behaviour, string name)
		{
			behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
		}
	}
}

namespace UnityEngine.Assertions
{
}
