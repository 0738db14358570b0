using System;

namespace Modules.Core
{
    /// <summary>
    /// Marks a module that the host offers in its lite edition. Subclasses inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AvailableInLiteAttribute : Attribute
    {
    }
}
