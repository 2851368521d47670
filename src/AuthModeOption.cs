/// <summary>
/// Enumeration of three authentication mode options.
/// </summary>
public enum AuthModeOption
{
	Auth,
	AuthOnce,
	AuthOnceWss
}
