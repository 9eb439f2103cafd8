// Stand-in for Fungus's Variable: the base of flowchart variables (commands report references to them).
namespace Fungus
{
    public abstract partial class Variable : UnityEngine.MonoBehaviour
    {
    }
}
