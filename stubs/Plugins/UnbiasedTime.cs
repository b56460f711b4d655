// Stand-in for the Unbiased Time plugin: the machine's clock, with no server estimate to wait for.
using System;

public class UnbiasedTime
{
	public static readonly UnbiasedTime Instance = new UnbiasedTime();

	public bool WaitingForEstimate { get { return false; } }

	public DateTime Now()
	{
		return DateTime.Now;
	}
}
