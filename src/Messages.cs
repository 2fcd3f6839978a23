/// <summary>
/// The texts the game shows, one member per key that Localize is asked for.
/// </summary>
public class Messages
{
    /// <summary>
    /// Localize looks each member up by its field name through reflection, so GetMemberName(()
    /// =&gt; Messages.paused) gives the key "paused". Renaming a member renames its key, and a key
    /// with no member is shown as the key itself.
    /// </summary>
    public static string ok = "OK";
    public static string yes = "YES";
    public static string no = "NO";
    public static string resume = "RESUME";
    public static string rate = "RATE US";
    public static string if_you_like_this_game = "If you like this game, please take a moment to rate it.";
    public static string score = "SCORE";
    public static string best = "BEST";
    public static string oops = "OOPS!";
    public static string there_was_a_problem_connection_to_the_network = "There was a problem connecting to the network.";
    public static string shared_title = "Stairs";
    public static string download_this_amazing_game = "Download this amazing game!";
    /// <summary>
    /// Manage shows this pair as the revival offer after a run that scored and was not itself
    /// revived.
    /// </summary>
    public static string second_chance = "SECOND CHANCE";
    public static string watch_a_video_to_continue = "Watch a video to continue your run.";
    public static string paused = "PAUSED";
    public static string tap_resume_to_continue = "Tap resume to continue.";
    public static string classic = "CLASSIC";
    public static string reverse = "REVERSE";
    public static string flat = "FLAT";
    public static string one_chance = "ONE CHANCE";
    public static string vanish = "VANISH";
    public static string slash = "SLASH";
}
