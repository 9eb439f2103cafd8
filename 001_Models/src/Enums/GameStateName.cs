/*
 * Game state names; None is 0, so it is the default value.
 */
namespace Enums
{
    public enum GameStateName
    {
        None,
        Typing,
        End,
    }
}
