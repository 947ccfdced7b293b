// Stand-in for Ninject, which is not served here: a small real container with only the members the plug-in calls.
using System;
using System.Collections.Generic;
using Ninject.Infrastructure.Disposal;
using Ninject.Modules;

namespace Ninject
{
    /// <summary>
    /// Binds each type to a ToMethod delegate, which runs on every Get or only once if marked
    /// singleton; modules bind from the constructor.
    /// </summary>
    public interface IContext
    {
    }

    public interface IBindingSyntax
    {
        void InSingletonScope();
    }

    public interface IBindingToSyntax<T>
    {
        IBindingSyntax ToMethod(Func<IContext, T> method);
    }

    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();
        T Get<T>();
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

        public IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding<T>(this);
            lock (bindings)
            {
                // A repeat Bind replaces the earlier one, whereas Ninject keeps both, which makes
                // Get ambiguous.
                bindings[typeof(T)] = binding;
            }
            return binding;
        }

        public T Get<T>()
        {
            Binding binding;
            lock (bindings)
            {
                // Ninject would self-bind a concrete class here, but this stub throws for every
                // unbound type.
                if (!bindings.TryGetValue(typeof(T), out binding))
                    throw new InvalidOperationException($"No binding for {typeof(T)}");
            }
            return (T)binding.Resolve();
        }

        private abstract class Binding : IBindingSyntax
        {
            private bool singleton;
            private object instance;

            public void InSingletonScope()
            {
                singleton = true;
            }

            public object Resolve()
            {
                if (!singleton)
                    return Create();
                lock (this)
                {
                    return instance ?? (instance = Create());
                }
            }

            protected abstract object Create();
        }

        private class Binding<T> : Binding, IBindingToSyntax<T>
        {
            private readonly IContext context;
            private Func<IContext, T> method;

            public Binding(IContext context)
            {
                this.context = context;
            }

            public IBindingSyntax ToMethod(Func<IContext, T> method)
            {
                this.method = method;
                return this;
            }

            protected override object Create() => method(context);
        }
    }
}

namespace Ninject.Infrastructure.Disposal
{
    public abstract class DisposableObject : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule : DisposableObject
    {
        public IKernel Kernel { get; internal set; }

        public abstract void Load();

        public IBindingToSyntax<T> Bind<T>() => Kernel.Bind<T>();
    }
}
