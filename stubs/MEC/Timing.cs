// Stand-in for MEC (More Effective Coroutines) Timing: runs IEnumerator<float> coroutines on the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
	public static class Timing
	{
		// Yielding this (or 0f) resumes the coroutine on the next frame.
		public const float WaitForOneFrame = float.NegativeInfinity;

		private static readonly List<CoroutineHandle.Routine> s_Running = new List<CoroutineHandle.Routine>();

		static Timing()
		{
			Engine.onFrame += Update;
			Engine.onSceneUnload += KillAll;
		}

		// Timing's clock: a yielded value is the time at which to resume.
		private static float LocalTime { get { return Time.time; } }

		public static float WaitForSeconds(float waitTime)
		{
			return LocalTime + waitTime;
		}

		public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
		{
			CoroutineHandle.Routine routine = new CoroutineHandle.Routine { m_Body = coroutine };
			// As MEC does, the body runs at once up to its first yield.
			Step(routine);
			if (routine.m_Running)
			{
				s_Running.Add(routine);
			}
			return new CoroutineHandle(routine);
		}

		public static int KillCoroutines(CoroutineHandle handle)
		{
			CoroutineHandle.Routine routine = handle.m_Routine;
			if (routine == null || !routine.m_Running)
			{
				return 0;
			}
			routine.m_Running = false;
			s_Running.Remove(routine);
			return 1;
		}

		private static void Step(CoroutineHandle.Routine routine)
		{
			routine.m_Frame = Time.frameCount;
			if (routine.m_Body.MoveNext())
			{
				routine.m_ResumeAt = routine.m_Body.Current;
			}
			else
			{
				routine.m_Running = false;
			}
		}

		private static void Update()
		{
			// A copy, since coroutines may start or kill others while they run.
			foreach (CoroutineHandle.Routine routine in s_Running.ToArray())
			{
				if (!routine.m_Running || routine.m_Frame == Time.frameCount || routine.m_ResumeAt > LocalTime)
				{
					continue;
				}
				Step(routine);
			}
			s_Running.RemoveAll(r => !r.m_Running);
		}

		// The real Timing object goes away with the scene, and its coroutines with it.
		private static void KillAll()
		{
			foreach (CoroutineHandle.Routine routine in s_Running)
			{
				routine.m_Running = false;
			}
			s_Running.Clear();
		}
	}
}
