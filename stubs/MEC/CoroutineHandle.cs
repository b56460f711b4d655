// Stand-in for MEC's CoroutineHandle: names one coroutine started by Timing.RunCoroutine.
using System.Collections.Generic;

namespace MEC
{
	public struct CoroutineHandle
	{
		// The coroutine's state, shared by every copy of the handle.
		internal class Routine
		{
			public IEnumerator<float> m_Body;
			public float m_ResumeAt;
			public int m_Frame;
			public bool m_Running = true;
		}

		internal readonly Routine m_Routine;

		internal CoroutineHandle(Routine routine)
		{
			m_Routine = routine;
		}

		// False for default(CoroutineHandle) and once the coroutine has ended or been killed.
		public bool IsRunning { get { return m_Routine != null && m_Routine.m_Running; } }
	}
}
