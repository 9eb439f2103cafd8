// Stand-in for VContainer.IObjectResolver: the built container (Resolve a registered type, Inject an existing object).
using System;

namespace VContainer
{
    public interface IObjectResolver : IDisposable
    {
        object Resolve(Type type);
        void Inject(object instance);
    }

    public static class ObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver) => (T)resolver.Resolve(typeof(T));
    }
}
