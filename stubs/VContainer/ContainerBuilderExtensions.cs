// Stand-in for VContainer.ContainerBuilderExtensions: Register<T>(Lifetime), Register<TInterface, TImplement>(Lifetime) and RegisterInstance.
using System;

namespace VContainer
{
    public static partial class ContainerBuilderExtensions
    {
        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Lifetime lifetime)
        {
            return builder.Register(new RegistrationBuilder(typeof(T), lifetime));
        }

        public static RegistrationBuilder Register<TInterface, TImplement>(this IContainerBuilder builder, Lifetime lifetime)
            where TImplement : TInterface
        {
            return builder.Register<TImplement>(lifetime).As<TInterface>();
        }

        /// <summary>Registers an existing object as is: its [Inject] members are not filled.</summary>
        public static RegistrationBuilder RegisterInstance<TInterface>(this IContainerBuilder builder, TInterface instance)
        {
            if (instance == null)
                throw new VContainerException(typeof(TInterface), $"RegisterInstance of a null {typeof(TInterface)}");
            // Unlike VContainer, which registers the instance as TInterface, this stub registers
            // it under its runtime type unless As is chained.
            return builder.Register(new RegistrationBuilder(instance.GetType(), Lifetime.Singleton) { Instance = instance });
        }
    }
}
