/// <summary>
/// Scene names used when loading scenes, such as MAP from MainMenu.
/// </summary>
public class GameScenes
{
    public static string MAP = "Map";
    public static string MENU = "Menu";
    public static string RACE = "Race";
}
