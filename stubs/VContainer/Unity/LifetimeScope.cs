// Stand-in for VContainer.Unity.LifetimeScope: builds its container in Awake from Configure, runs the entry points, ticks them each frame and disposes on destroy.
using System.Collections.Generic;
using UnityEngine;

namespace VContainer.Unity
{
    public partial class LifetimeScope : MonoBehaviour
    {
        public bool autoRun = true;

        private readonly List<ITickable> _tickables = new List<ITickable>();

        public IObjectResolver Container { get; private set; }

        protected virtual void Awake()
        {
            if (autoRun) Build();
        }

        protected virtual void Configure(IContainerBuilder builder)
        {
        }

        public void Build()
        {
            if (Container != null) return;
            var builder = new ContainerBuilder();
            Configure(builder);
            var container = (Container)builder.Build();
            Container = container;

            // Every entry point (and so what it depends on) is made first, then each is initialized in
            // registration order.
            var entryPoints = new List<object>();
            foreach (var registration in container.EntryPoints) entryPoints.Add(container.Resolve(registration));
            foreach (var entryPoint in entryPoints)
                if (entryPoint is IInitializable initializable) initializable.Initialize();
            foreach (var entryPoint in entryPoints)
                if (entryPoint is ITickable tickable) _tickables.Add(tickable);
        }

        protected virtual void Update()
        {
            foreach (var tickable in _tickables.ToArray()) tickable.Tick();
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        /// <summary>Disposes the container: every IDisposable object it made, entry points included.</summary>
        public void Dispose()
        {
            _tickables.Clear();
            Container?.Dispose();
            Container = null;
        }
    }
}
