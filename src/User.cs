/// <summary>
/// The player: remembers the last level played.
/// </summary>
public class User
{
	public static User me = new User();

	public void SetLevel(LevelPack pack, int level)
	{
		Prefs.SetString("LastPack", pack == null ? "Random" : pack.id);
		Prefs.SetInt("LastLevel", level);
	}
}
