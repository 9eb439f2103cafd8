/*
 * Three demo modes, numbered 0 to 2 in declared order.
 */
namespace GGEZ
{
    public enum ZoomDemoMode
    {
        Bubbling,
        Shimmering,
        Marching,
    }
}
