/// <summary>
/// Holds only the four swipe directions that SwipeCatch reports to listeners.
/// </summary>
public class SwipeControl
{
    public enum SWIPE_DIRECTION { SD_UP, SD_DOWN, SD_LEFT, SD_RIGHT }
}
