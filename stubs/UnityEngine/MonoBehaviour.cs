// Stand-in for the Unity engine's scripting side (not the engine): MonoBehaviour, coroutines, Invoke,
// and EngineLoop, the engine's frame loop and scene unloading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine(this, routine);
			if(!coroutine.finished)
				EngineLoop.coroutines.Add(coroutine);
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine((IEnumerator) Call(methodName));
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			return StartCoroutine((IEnumerator) Call(methodName, value));
		}

		public void Invoke(string methodName, float time) {
			EngineLoop.invokes.Add(new EngineLoop.Timer(time, this, () => Call(methodName)));
		}

		public static void print(object message) {
			Console.WriteLine(message);
		}

		// Finds a method by name, private ones and those of base classes included, as the engine does.
		internal object Call(string methodName, params object[] args) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = GetType(); type != null; type = type.BaseType)
				foreach (MethodInfo method in type.GetMethods(flags))
					if(method.Name == methodName && method.GetParameters().Length == args.Length)
						return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			return null;
		}
	}

	public class Coroutine {
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object wait;
		double since;
		int frame;
		internal bool finished;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
			Step();
		}

		internal void Step() {
			// Unity stops a behaviour's coroutines when its GameObject is deactivated, but this
			// stub stops them only once the owner is destroyed.
			if(owner == null || !routine.MoveNext()) {
				finished = true;
				return;
			}
			wait = routine.Current;
			since = EngineLoop.time;
			frame = EngineLoop.frame;
		}

		internal bool Ready() {
			if(wait is WaitForSeconds)
				return EngineLoop.time + EngineLoop.EPSILON >= since + ((WaitForSeconds) wait).seconds;
			if(wait is Coroutine)
				return ((Coroutine) wait).finished;
			return EngineLoop.frame > frame;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public static class EngineLoop {
		internal const double EPSILON = 1e-6;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Timer> invokes = new List<Timer>();
		internal static List<Timer> destroys = new List<Timer>();
		internal static double time;
		internal static int frame;

		internal class Timer {
			internal double due;
			internal Object owner;
			internal Action run;

			internal Timer(float delay, Object owner, Action run) {
				due = time + delay;
				this.owner = owner;
				this.run = run;
			}
		}

		// One frame: Start before a component's first Update, Update, then the coroutines, Invoke calls and Destroys that are due.
		public static void Tick(float deltaTime) {
			Time.deltaTime = deltaTime;
			time += deltaTime;
			frame += 1;
			// Unity also calls OnEnable, FixedUpdate, LateUpdate and OnDestroy, but this loop
			// calls only Start and Update.
			foreach (MonoBehaviour behaviour in Running()) {
				if(!behaviour.started) {
					behaviour.started = true;
					behaviour.Call("Start");
				}
			}
			foreach (MonoBehaviour behaviour in Running())
				if(behaviour.enabled && behaviour.gameObject.activeSelf && behaviour != null)
					behaviour.Call("Update");
			foreach (Coroutine coroutine in coroutines.ToArray())
				if(!coroutine.finished && coroutine.Ready())
					coroutine.Step();
			coroutines.RemoveAll(coroutine => coroutine.finished);
			RunDue(invokes);
			RunDue(destroys);
		}

		// Unloads every object, as loading a new scene does.
		public static void Unload() {
			foreach (GameObject gameObject in objects.ToArray())
				gameObject.DestroyNow();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			time = 0;
			frame = 0;
		}

		/// <summary>
		/// Only each object's own activeSelf is checked, so children of an inactive parent still
		/// run here, unlike in Unity.
		/// </summary>
		static List<MonoBehaviour> Running() {
			List<MonoBehaviour> running = new List<MonoBehaviour>();
			foreach (GameObject gameObject in objects.ToArray())
				if(gameObject.activeSelf)
					foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
						if(behaviour.enabled)
							running.Add(behaviour);
			return running;
		}

		static void RunDue(List<Timer> timers) {
			foreach (Timer timer in timers.ToArray()) {
				if(timer.due <= time + EPSILON) {
					timers.Remove(timer);
					if(timer.owner != null)
						timer.run();
				}
			}
		}
	}
}
