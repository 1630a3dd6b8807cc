/// <summary>
/// The player's one settings object and the game's one set of input actions; both exist before
/// any scene object wakes.
/// </summary>
public class UserSettings : UserSettings_Values
{
    public static UserSettings singleton = new UserSettings();
    public static InputActions input = new InputActions();

    public UserSettings() : base(90, 10, 1, 0) { }
}
