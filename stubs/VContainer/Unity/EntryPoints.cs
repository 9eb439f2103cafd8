// Stand-in for VContainer.Unity entry point interfaces: IInitializable (after the build) and ITickable (each frame).
namespace VContainer.Unity
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }
}
