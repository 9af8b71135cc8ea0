namespace Jab
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class ServiceProviderAttribute : System.Attribute
    {
        public System.Type[] RootServices { get; set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class ServiceProviderModuleAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class ImportAttribute : System.Attribute
    {
        public System.Type ModuleType { get; }

        public ImportAttribute(System.Type moduleType) => ModuleType = moduleType;
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class SingletonAttribute : System.Attribute
    {
        public System.Type ServiceType { get; }
        public string Name { get; set; }

        public System.Type ImplementationType { get; }
        public string Instance { get; set; }
        public string Factory { get; set; }

        public SingletonAttribute(System.Type serviceType) => ServiceType = serviceType;

        public SingletonAttribute(System.Type serviceType, System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class TransientAttribute : System.Attribute
    {
        public System.Type ServiceType { get; }
        public string Name { get; set; }

        public System.Type ImplementationType { get; }
        public string Factory { get; set; }

        public TransientAttribute(System.Type serviceType) => ServiceType = serviceType;

        public TransientAttribute(System.Type serviceType, System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class ScopedAttribute : System.Attribute
    {
        public System.Type ServiceType { get; }
        public string Name { get; set; }

        public System.Type ImplementationType { get; }
        public string Factory { get; set; }

        public ScopedAttribute(System.Type serviceType) => ServiceType = serviceType;

        public ScopedAttribute(System.Type serviceType, System.Type implementationType)
        {
            ServiceType = serviceType;
            ImplementationType = implementationType;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal class FromNamedServicesAttribute : System.Attribute
    {
        public string Name { get; set; }

        public FromNamedServicesAttribute(string name) => Name = name;
    }
}

namespace Jab
{
    [System.CodeDom.Compiler.GeneratedCode("Jab", null)]
    internal static class JabHelpers
    {
        public static System.InvalidOperationException CreateServiceNotFoundException<T>(string name = null)
        {
            return CreateServiceNotFoundException(typeof(T), name);
        }

        public static System.InvalidOperationException CreateServiceNotFoundException(System.Type type, string name = null)
        {
             return name is null
                ? new System.InvalidOperationException($"Service with type {type} not registered")
                : new System.InvalidOperationException($"Service with type {type} and name {name} not registered");
        }
    }
}
