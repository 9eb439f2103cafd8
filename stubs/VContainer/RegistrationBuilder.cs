// Stand-in for VContainer.RegistrationBuilder: one registration (type, lifetime, service types, parameters), chained from IContainerBuilder.
using System;
using System.Collections.Generic;

namespace VContainer
{
    public partial class RegistrationBuilder
    {
        internal readonly Type ImplementationType;
        internal readonly Lifetime Lifetime;
        internal readonly List<Type> InterfaceTypes = new List<Type>();
        internal readonly List<(string Name, Type Type, object Value)> Parameters = new List<(string, Type, object)>();

        // Set for objects that already exist (RegisterInstance, RegisterComponent) or are looked up
        // when the container is built (RegisterComponentInHierarchy).
        internal object Instance;
        internal Func<object> FindInstance;
        // Components get their [Inject] members filled; plain instances do not.
        internal bool InjectInstance;
        internal bool IsEntryPoint;

        public RegistrationBuilder(Type implementationType, Lifetime lifetime)
        {
            ImplementationType = implementationType;
            Lifetime = lifetime;
        }

        public RegistrationBuilder As<TInterface>() => As(typeof(TInterface));

        public RegistrationBuilder As(Type interfaceType)
        {
            if (!interfaceType.IsAssignableFrom(ImplementationType))
                throw new VContainerException(interfaceType, $"{ImplementationType} is not assignable to {interfaceType}");
            if (!InterfaceTypes.Contains(interfaceType)) InterfaceTypes.Add(interfaceType);
            return this;
        }

        public RegistrationBuilder AsSelf() => As(ImplementationType);

        public RegistrationBuilder AsImplementedInterfaces()
        {
            foreach (var interfaceType in ImplementationType.GetInterfaces()) As(interfaceType);
            return this;
        }

        /// <summary>Gives the constructor or [Inject] method parameter of this name the value.</summary>
        public RegistrationBuilder WithParameter(string name, object value)
        {
            Parameters.Add((name, null, value));
            return this;
        }

        /// <summary>Gives constructor or [Inject] method parameters of this exact type the value.</summary>
        public RegistrationBuilder WithParameter(Type type, object value)
        {
            Parameters.Add((null, type, value));
            return this;
        }

        public RegistrationBuilder WithParameter<TParam>(TParam value) => WithParameter(typeof(TParam), value);

        /// <summary>The types this registration answers to: those named by As*, else its own type.</summary>
        internal IReadOnlyList<Type> ServiceTypes =>
            InterfaceTypes.Count > 0 ? (IReadOnlyList<Type>)InterfaceTypes : new[] { ImplementationType };
    }
}
