/// <summary>
/// Gathers shared constants in one place: string keys such as AUDIO_PAUSE, which Audio reads from
/// PlayerPrefs, a hint prompt text, two scene names and three numeric level-type codes.
/// </summary>
public class Globle
{
    public const string CURRENT_LEVEL = "CurrentLevel";
    public const string LEVEL_TYPE = "LevelType";
    public const int LEVEL_TYPE_NORMAL = 0;
    public const int LEVEL_TYPE_OUTLINE = 1;
    public const int LEVEL_TYPE_SPOTLIGHT = 2;
    public const string LEVEL_STAR = "LevelStar";
    public const string LEVEL_COMPLETED = "LevelCompleted";
    public const string NO_OF_LEVELS = "NoOfLevels";
    public const string DISPLAY_SCREEN = "DisplayScreen";
    public const string ITEM_FOUND = "ItemFound";
    public const string ITEM_SIZE = "ItemSize";
    public const string TIMER = "Timer";
    public const string TIME_LIMIT = "TimeLimit";
    /// <summary>
    /// Audio reads this with a default of 1 and pauses all sound only when it holds 0.
    /// </summary>
    public const string AUDIO_PAUSE = "AudioPause";
    public const string HINT = "Hint";
    public const string FULL_HINT_PACK = "FullHintPack";
    public const string PROMPT_WATCH_VIDEO_FOR_HINT = "Watch a video to get a hint?";
    public const string SCENE_MAIN_SCREEN = "MainScreen";
    public const string SCENE_PLAY_SCREEN = "PlayScreen";
}
