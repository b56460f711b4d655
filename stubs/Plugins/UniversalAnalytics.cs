// Stand-in for the Google Universal Analytics plugin's UniversalAnalytics: holds the shared tracker.
public static class UniversalAnalytics
{
	public static readonly GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}
