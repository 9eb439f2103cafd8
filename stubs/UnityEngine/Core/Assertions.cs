// Stand-in for UnityEngine.Assertions: the game imports the namespace and calls nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
