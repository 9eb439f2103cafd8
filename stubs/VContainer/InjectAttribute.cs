// Stand-in for VContainer.InjectAttribute: marks the constructor, methods, fields and properties the container fills.
using System;

namespace VContainer
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InjectAttribute : Attribute
    {
    }
}
