// Stand-in for VContainer.IContainerBuilder and ContainerBuilder: collects registrations, then builds the container.
using System.Collections.Generic;

namespace VContainer
{
    public interface IContainerBuilder
    {
        T Register<T>(T registrationBuilder) where T : RegistrationBuilder;
    }

    public partial class ContainerBuilder : IContainerBuilder
    {
        private readonly List<RegistrationBuilder> _registrations = new List<RegistrationBuilder>();

        public T Register<T>(T registrationBuilder) where T : RegistrationBuilder
        {
            _registrations.Add(registrationBuilder);
            return registrationBuilder;
        }

        /// <summary>Builds the container: scene components are looked up and injected here.</summary>
        public IObjectResolver Build()
        {
            var container = new Container(_registrations);
            container.InjectComponents();
            return container;
        }
    }
}
