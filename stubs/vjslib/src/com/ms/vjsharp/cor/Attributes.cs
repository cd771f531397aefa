// Stand-in for the J# runtime (vjslib): the metadata attributes that the J# compiler puts on its classes and members.
namespace com.ms.vjsharp.cor
{
    using System;

    /// <summary>The Java access and modifier flags of a class or member.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class JavaFlagsAttribute : Attribute
    {
        private readonly int flags;

        public JavaFlagsAttribute(int flags)
        {
            this.flags = flags;
        }

        public int Flags
        {
            get { return flags; }
        }
    }

    /// <summary>The checked exceptions a method declares, as "count;java/pkg/Name;...".</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class JavaThrownExceptionsAttribute : Attribute
    {
        private readonly string exceptions;

        public JavaThrownExceptionsAttribute(string exceptions)
        {
            this.exceptions = exceptions;
        }

        public string Exceptions
        {
            get { return exceptions; }
        }
    }

    /// <summary>The Java interfaces a class implements, as "count;java/pkg/Name;...".</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class JavaInterfacesAttribute : Attribute
    {
        private readonly string interfaces;

        public JavaInterfacesAttribute(string interfaces)
        {
            this.interfaces = interfaces;
        }

        public string Interfaces
        {
            get { return interfaces; }
        }
    }

    /// <summary>Marks a type that J# compiled from a Java interface.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class JavaInterfaceAttribute : Attribute
    {
    }

    /// <summary>Marks a Java inner (nested, non-static) class.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class InnerAttribute : Attribute
    {
    }

    /// <summary>The Java interface, as "pkg/Name", that a class or member implements.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class implementsAttribute : Attribute
    {
        private readonly string name;

        public implementsAttribute(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
