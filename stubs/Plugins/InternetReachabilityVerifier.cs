// Stand-in for the Internet Reachability Verifier plugin: always reports a verified connection.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
	public enum Status
	{
		NetVerified
	}

	public delegate void StatusChangedDelegate(Status newStatus);

	// Never called: the status does not change.
	public StatusChangedDelegate statusChangedDelegate;

	public Status status { get { return Status.NetVerified; } }
}
