/// <summary>
/// Holds static game-state flags shared by all scripts. Being static, their values persist across
/// scene loads until code resets them.
/// </summary>
public class GlobalData {
    public static bool isInGamePlay = false;
    public static bool isInGameOver = false;
    public static bool isInPause = false;
    public static bool isInTutorial = false;
    public static bool isInRevive = false;
    public static bool isToFallBallInSlashMode = false;
    public static bool isToFallBallInOneChanceMode = false;
}
