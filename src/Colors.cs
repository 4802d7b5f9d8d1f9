/// <summary>
/// Rich text colour names.
/// </summary>
public enum Colors
{
	aqua,
	cyan
}
