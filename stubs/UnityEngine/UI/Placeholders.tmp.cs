// Temporary placeholders until the owners of Camera and Mesh land them; delete this file then.
namespace UnityEngine
{
    public partial class Camera : Behaviour { }
    public partial class Mesh : Object { }
}
