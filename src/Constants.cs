/// <summary>
/// Holds the application's version string as a static field.
/// </summary>
public static class Constants
{
	public static string APP_VERSION = "1.0.10";
}
