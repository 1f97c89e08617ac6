// Stand-in for Unity's engine: the player loop, Time, coroutines, Invoke and deferred Destroy.
// PlayerLoop.Step(dt) is the stand-in's own entry: it runs one frame as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// Unlike Unity's realtimeSinceStartup, which reads the wall clock, this stub returns the
		/// sum of the dt values passed to Step, so it stands still between frames and follows
		/// whatever frame lengths a test chooses.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; internal set; }
	}

	public static class PlayerLoop
	{
		// When true, an exception in a script stops the frame (for tests); Unity logs it and goes on.
		public static bool ThrowExceptions;

		static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> s_destroyQueue = new List<(Object, float)>();
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		static float s_fixedAccumulator;
		public static event Action FixedStep;
		// Stand-in only: raised when Reset empties the scene, so that other stand-ins drop what a new
		// session would not have (held ads, listeners of the destroyed objects).
		public static event Action SceneReset;

		class Invocation { public MonoBehaviour Target; public string Method; public float At; public float Repeat; }

		internal static void Register(Behaviour b) { if (!s_behaviours.Contains(b)) s_behaviours.Add(b); }

		// Runs one frame of dt seconds (unscaled): Start, FixedUpdate steps with physics, Update, coroutines,
		// LateUpdate, end-of-frame coroutines, then the objects destroyed during the frame.
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Input.NextFrame();

			s_fixedAccumulator += dt * Time.timeScale;
			// Unlike Unity, which caps the time one frame may advance at Time.maximumDeltaTime,
			// this stub sets no cap. A long dt runs every fixed step that fits: for example, dt 1
			// at timeScale 1 and fixedDeltaTime 0.02 gives 50 FixedUpdate and physics steps in one
			// frame.
			while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				Time.time = Time.fixedTime;
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				FixedStep?.Invoke();
				ResumeCoroutines(typeof(WaitForFixedUpdate));
			}

			Time.deltaTime = dt * Time.timeScale;
			Time.time = Time.fixedTime + s_fixedAccumulator;
			CallAll("Update");
			RunInvokes();
			ResumeCoroutines(null);
			CallAll("LateUpdate");
			ResumeCoroutines(typeof(WaitForEndOfFrame));
			ProcessDestroyQueue();
		}

		// Runs frames of dt seconds until the given game time has passed.
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += dt) Step(dt);
		}

		// Destroys every object and resets the clock: a fresh, empty scene.
		public static void Reset()
		{
			// A teardown handler may make a new object (a singleton asked for in OnDestroy): it goes too.
			for (int pass = 0; pass < 3 && GameObject.s_all.Exists(go => go && go.transform.parent == null); pass++)
				foreach (var go in GameObject.s_all.ToArray()) if (go && go.transform.parent == null) go.DestroyNow();
			SceneReset?.Invoke();
			GameObject.s_all.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_invokes.Clear();
			s_fixedAccumulator = 0f;
			Time.time = Time.fixedTime = Time.unscaledTime = 0f;
			Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			FixedStep = null;
			Input.Reset();
		}

		static bool Live(Behaviour b) { return b && b.m_enabledCalled && b.isActiveAndEnabled; }

		static void RunStarts()
		{
			foreach (var b in s_behaviours.ToArray())
			{
				if (!Live(b) || b.m_started) continue;
				b.m_started = true;
				Messages.Send(b, "Start");
			}
		}

		static void CallAll(string message)
		{
			RunStarts();
			s_behaviours.RemoveAll(b => !b);
			foreach (var b in s_behaviours.ToArray())
				if (Live(b) && b.m_started) Messages.Send(b, message);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj.m_destroyQueued) return;
			obj.m_destroyQueued = true;
			s_destroyQueue.Add((obj, Time.time + t));
		}

		static void ProcessDestroyQueue()
		{
			var due = s_destroyQueue.Where(d => d.at <= Time.time + 1e-6f).ToList();
			s_destroyQueue.RemoveAll(d => due.Contains(d));
			foreach (var d in due) if (d.obj) d.obj.DestroyNow();
		}

		// Coroutines ---------------------------------------------------------------------------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
		{
			foreach (var c in s_coroutines.Where(c => c.m_owner == owner && (c == co || (routine != null && c.m_routine == routine))).ToList())
			{
				c.m_done = true;
				s_coroutines.Remove(c);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (var c in s_coroutines.Where(c => c.m_owner == owner).ToList()) { c.m_done = true; s_coroutines.Remove(c); }
		}

		internal static void StopCoroutinesOf(GameObject go)
		{
			foreach (var c in s_coroutines.Where(c => c.m_owner.gameObject == go || c.m_owner.m_destroyed).ToList()) { c.m_done = true; s_coroutines.Remove(c); }
		}

		static bool Ready(Coroutine co, Type phase)
		{
			var w = co.m_waitFor;
			if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return w.GetType() == phase;
			if (phase != null) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_resumeTime - 1e-5f;
			if (w is Coroutine other) return other.m_done;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			return Time.frameCount > co.m_yieldFrame;
		}

		static void ResumeCoroutines(Type phase)
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done || !co.m_owner || !s_coroutines.Contains(co)) { s_coroutines.Remove(co); continue; }
				if (Ready(co, phase)) Advance(co);
			}
		}

		// Runs the coroutine to its next yield, entering nested enumerators as Unity does.
		static void Advance(Coroutine co)
		{
			while (co.m_stack.Count > 0)
			{
				var top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_done = true;
					s_coroutines.Remove(co);
					if (ThrowExceptions) throw;
					return;
				}
				if (co.m_done) return;
				if (!more) { co.m_stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_stack.Push(nested); continue; }
				co.m_waitFor = y;
				co.m_yieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) co.m_resumeTime = Time.time + ws.m_seconds;
				return;
			}
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		// Invoke -------------------------------------------------------------------------------------
		internal static void QueueInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			s_invokes.Add(new Invocation { Target = target, Method = method, At = Time.time + time, Repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return s_invokes.Any(i => i.Target == target && i.Method == method);
		}
		static void RunInvokes()
		{
			foreach (var inv in s_invokes.ToArray())
			{
				if (!inv.Target) { s_invokes.Remove(inv); continue; }
				if (Time.time < inv.At - 1e-5f || !inv.Target.gameObject.activeInHierarchy) continue;
				if (inv.Repeat > 0f) inv.At += inv.Repeat; else s_invokes.Remove(inv);
				Messages.Send(inv.Target, inv.Method);
			}
		}
	}
}
