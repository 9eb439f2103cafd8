// Stand-in for VContainer's container: resolves registrations by reflection and fills [Inject] constructors, methods, fields and properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VContainer
{
    public sealed partial class Container : IObjectResolver
    {
        private const BindingFlags InstanceMembers =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<RegistrationBuilder> _registrations;
        // For each service type the last registration wins, as when a type is registered twice.
        private readonly Dictionary<Type, RegistrationBuilder> _byServiceType = new Dictionary<Type, RegistrationBuilder>();
        private readonly Dictionary<RegistrationBuilder, object> _shared = new Dictionary<RegistrationBuilder, object>();
        private readonly HashSet<RegistrationBuilder> _injected = new HashSet<RegistrationBuilder>();
        private readonly HashSet<RegistrationBuilder> _resolving = new HashSet<RegistrationBuilder>();
        // Objects this container constructed that are IDisposable, in creation order.
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _disposed;

        internal Container(List<RegistrationBuilder> registrations)
        {
            _registrations = new List<RegistrationBuilder>(registrations);
            foreach (var registration in _registrations)
            {
                if (registration.FindInstance != null) registration.Instance = registration.FindInstance();
                foreach (var serviceType in registration.ServiceTypes) _byServiceType[serviceType] = registration;
            }
        }

        internal IEnumerable<RegistrationBuilder> EntryPoints => _registrations.Where(r => r.IsEntryPoint);

        public object Resolve(Type type)
        {
            if (type == typeof(IObjectResolver)) return this;
            if (!_byServiceType.TryGetValue(type, out var registration))
                throw new VContainerException(type, $"No such registration of type: {type}");
            return Resolve(registration);
        }

        internal object Resolve(RegistrationBuilder registration)
        {
            if (registration.Instance != null)
            {
                if (registration.InjectInstance && _injected.Add(registration))
                    Inject(registration.Instance, registration);
                return registration.Instance;
            }

            // Singleton and Scoped are both one per container here, because this stub has no child
            // scopes; in VContainer a Scoped object is made once per LifetimeScope.
            var shared = registration.Lifetime != Lifetime.Transient;
            if (shared && _shared.TryGetValue(registration, out var existing)) return existing;

            if (!_resolving.Add(registration))
                throw new VContainerException(registration.ImplementationType,
                    $"Circular dependency detected while resolving {registration.ImplementationType}");
            try
            {
                var instance = Construct(registration);
                if (shared) _shared[registration] = instance;
                Inject(instance, registration);
                if (instance is IDisposable disposable) _disposables.Add(disposable);
                return instance;
            }
            finally
            {
                _resolving.Remove(registration);
            }
        }

        public void Inject(object instance) => Inject(instance, null);

        /// <summary>Injects every registered component once (RegisterComponent and RegisterComponentInHierarchy).</summary>
        internal void InjectComponents()
        {
            foreach (var registration in _registrations)
                if (registration.InjectInstance) Resolve(registration);
        }

        private object Construct(RegistrationBuilder registration)
        {
            var type = registration.ImplementationType;
            if (type.IsAbstract || type.IsInterface)
                throw new VContainerException(type, $"{type} cannot be constructed");
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The [Inject] constructor, else the public one with the most parameters.
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new VContainerException(type, $"{type} has no public constructor");
            try
            {
                return constructor.Invoke(ResolveParameters(constructor, registration));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void Inject(object instance, RegistrationBuilder registration)
        {
            // Base classes first; fields, then properties, then methods.
            var types = new List<Type>();
            for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);

            foreach (var field in types.SelectMany(t => t.GetFields(InstanceMembers)))
                if (field.IsDefined(typeof(InjectAttribute), true))
                    field.SetValue(instance, ResolveValue(field.FieldType, field.Name, registration, field));

            foreach (var property in types.SelectMany(t => t.GetProperties(InstanceMembers)))
            {
                if (!property.IsDefined(typeof(InjectAttribute), true)) continue;
                var setter = property.GetSetMethod(true)
                    ?? throw new VContainerException(property.PropertyType, $"[Inject] property {property.Name} has no setter");
                setter.Invoke(instance, new[] { ResolveValue(property.PropertyType, property.Name, registration, property) });
            }

            // An overridden virtual [Inject] method is called once (the call dispatches to the override).
            var called = new HashSet<MethodInfo>();
            foreach (var method in types.SelectMany(t => t.GetMethods(InstanceMembers)))
            {
                if (!method.IsDefined(typeof(InjectAttribute), true) || !called.Add(method.GetBaseDefinition())) continue;
                try
                {
                    method.Invoke(instance, ResolveParameters(method, registration));
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private object[] ResolveParameters(MethodBase method, RegistrationBuilder registration)
        {
            return method.GetParameters()
                .Select(p => ResolveValue(p.ParameterType, p.Name, registration, method))
                .ToArray();
        }

        private object ResolveValue(Type type, string name, RegistrationBuilder registration, MemberInfo target)
        {
            if (registration != null)
            {
                // A parameter given by name comes first, then one given by type.
                foreach (var parameter in registration.Parameters)
                    if (parameter.Name != null && parameter.Name == name) return parameter.Value;
                foreach (var parameter in registration.Parameters)
                    if (parameter.Type != null && parameter.Type == type) return parameter.Value;
            }
            // Only exact registered types and IObjectResolver resolve here; VContainer also
            // resolves IEnumerable<T> and IReadOnlyList<T> of the registrations.
            if (type == typeof(IObjectResolver) || _byServiceType.ContainsKey(type)) return Resolve(type);
            throw new VContainerException(type,
                $"Failed to resolve {type} for '{name}' of {target.DeclaringType}.{target.Name}: no such registration");
        }

        /// <summary>Disposes, last made first, every IDisposable object this container constructed.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            for (var i = _disposables.Count - 1; i >= 0; i--) _disposables[i].Dispose();
            _disposables.Clear();
            _shared.Clear();
        }
    }
}
