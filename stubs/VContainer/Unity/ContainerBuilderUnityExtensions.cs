// Stand-in for VContainer.Unity.ContainerBuilderUnityExtensions: RegisterComponent, RegisterComponentInHierarchy and RegisterEntryPoint.
using System;
using UnityEngine;

namespace VContainer.Unity
{
    public static partial class ContainerBuilderUnityExtensions
    {
        /// <summary>Registers an existing object; its [Inject] members are filled when the container is built.</summary>
        public static RegistrationBuilder RegisterComponent<TInterface>(this IContainerBuilder builder, TInterface component)
        {
            if (component == null)
                throw new VContainerException(typeof(TInterface), $"RegisterComponent of a null {typeof(TInterface)}");
            return builder.Register(new RegistrationBuilder(component.GetType(), Lifetime.Singleton)
            {
                Instance = component,
                InjectInstance = true
            });
        }

        /// <summary>
        /// Registers the scene's T (inactive objects too), looked up when the container is built; it throws
        /// if there is none. Its [Inject] members are filled then.
        /// </summary>
        public static RegistrationBuilder RegisterComponentInHierarchy<T>(this IContainerBuilder builder) where T : Component
        {
            var registration = new RegistrationBuilder(typeof(T), Lifetime.Scoped) { InjectInstance = true };
            registration.FindInstance = () =>
            {
                var found = UnityEngine.Object.FindObjectsOfType<T>(true);
                if (found.Length == 0)
                    throw new VContainerException(typeof(T), $"Component {typeof(T)} is not in this scene");
                return found[0];
            };
            return builder.Register(registration);
        }

        /// <summary>Registers T as an entry point: made after the build, then Initialize, Tick and Dispose.</summary>
        public static RegistrationBuilder RegisterEntryPoint<T>(this IContainerBuilder builder, Lifetime lifetime = Lifetime.Singleton)
        {
            var registration = builder.Register<T>(lifetime).AsImplementedInterfaces();
            registration.IsEntryPoint = true;
            return registration;
        }
    }
}
