// Stand-in for the Ninject dependency-injection container, which the package registry does not
// serve. Holds only what the plug-in calls: kernels built from modules, Bind/Rebind with
// To/ToMethod/InSingletonScope, Get<T>() with constructor injection, and IContext.
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();

        IBindingToSyntax<T> Rebind<T>();

        object Get(Type service);
    }

    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel) => (T)kernel.Get(typeof(T));
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();

        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        IKernel IContext.Kernel => this;

        public IBindingToSyntax<T> Bind<T>()
        {
            // A second Bind of the same service throws here; Ninject itself accepts it as an extra
            // binding and fails only when Get finds more than one.
            if (bindings.ContainsKey(typeof(T)))
                throw new InvalidOperationException($"{typeof(T)} is already bound");
            return Rebind<T>();
        }

        public IBindingToSyntax<T> Rebind<T>()
        {
            var binding = new Binding();
            lock (bindings) bindings[typeof(T)] = binding;
            return new BindingSyntax<T>(binding);
        }

        public object Get(Type service)
        {
            Binding binding;
            lock (bindings) bindings.TryGetValue(service, out binding);
            if (binding == null)
                return service.IsAbstract ? throw new ActivationException($"No binding for {service}") : Create(service);
            lock (binding)
            {
                if (binding.HasInstance) return binding.Instance;
                var instance = binding.Method != null ? binding.Method(this) : Create(binding.Implementation);
                if (binding.IsSingleton)
                {
                    binding.Instance = instance;
                    binding.HasInstance = true;
                }
                return instance;
            }
        }

        private object Create(Type type)
        {
            // This always takes the constructor with the most parameters, even if some cannot be
            // resolved; Ninject prefers one marked [Inject] and skips constructors whose
            // parameters it cannot resolve.
            var constructor = type.GetConstructors().OrderByDescending(item => item.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(item => Get(item.ParameterType)).ToArray());
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    internal class Binding
    {
        public Type Implementation;
        public Func<IContext, object> Method;
        public bool IsSingleton;
        public bool HasInstance;
        public object Instance;
    }

    internal class BindingSyntax<T> : IBindingToSyntax<T>, IBindingInSyntax<T>
    {
        private readonly Binding binding;

        public BindingSyntax(Binding binding) => this.binding = binding;

        public IBindingInSyntax<T> To<TImplementation>() where TImplementation : T
        {
            binding.Implementation = typeof(TImplementation);
            return this;
        }

        public IBindingInSyntax<T> ToMethod(Func<IContext, T> method)
        {
            binding.Method = context => method(context);
            return this;
        }

        public void InSingletonScope() => binding.IsSingleton = true;
    }
}

namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        IBindingInSyntax<T> To<TImplementation>() where TImplementation : T;

        IBindingInSyntax<T> ToMethod(Func<IContext, T> method);
    }

    public interface IBindingInSyntax<T>
    {
        void InSingletonScope();
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        public IKernel Kernel { get; internal set; }

        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>() => Kernel.Bind<T>();
    }
}
