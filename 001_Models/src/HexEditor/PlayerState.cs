/*
 * Player states; Idle is 0 and therefore the default value.
 */
namespace HexEditor
{
    public enum PlayerState
    {
        Idle,
        Moving,
        Arrived,
        EventWait,
    }
}
