// Replacement for Zenject's [Inject] attribute (Zenject): marks fields, properties and methods the container fills.
using System;

namespace Zenject
{
    /// <summary>Marks a field, property or method (private and inherited ones too) that DiContainer.Inject fills or calls.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class InjectAttribute : Attribute
    {
        /// <summary>When true, a missing binding leaves the member as it is instead of throwing.</summary>
        public bool Optional { get; set; }
    }

    /// <summary>Raised when a binding is missing or an object cannot be built.</summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }
}
