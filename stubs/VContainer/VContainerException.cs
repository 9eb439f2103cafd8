// Stand-in for VContainer.VContainerException: raised when a registration cannot be built or resolved.
using System;

namespace VContainer
{
    public class VContainerException : Exception
    {
        public readonly Type InvalidType;

        public VContainerException(Type invalidType, string message) : base(message)
        {
            InvalidType = invalidType;
        }
    }
}
