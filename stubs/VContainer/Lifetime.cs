// Stand-in for VContainer.Lifetime: how long a registered object lives (Singleton and Scoped: one per container; Transient: one per resolve).
namespace VContainer
{
    public enum Lifetime
    {
        Transient,
        Singleton,
        Scoped
    }
}
