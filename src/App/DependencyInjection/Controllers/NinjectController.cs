/*
 * Holds a Ninject kernel built from the module passed to the constructor. ResetModule rebuilds the
 * kernel from that stored module, and SetModule swaps in a kernel built from another module
 * without changing the stored one.
 */
using System;
using Ninject;
using Ninject.Infrastructure.Disposal;
using Ninject.Modules;

namespace Plugin.App.DependencyInjection.Controllers
{
    public class NinjectController : IDisposable
    {
        public IKernel Kernel { get; private set; }
        private readonly NinjectModule Module;

        public NinjectController( NinjectModule module )
        {
            Module = module;
            ResetModule();
        }

        public void ResetModule()
        {
            Kernel = new StandardKernel( Module );
        }

        public void SetModule(NinjectModule ninjectModule)
        {
            Kernel = new StandardKernel( ninjectModule );
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Only the stored module is disposed, and only on the explicit Dispose path; the finalizer
        /// passes false and releases nothing.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if ( disposing )
            {
                Module?.Dispose();
            }
        }

        ~NinjectController()
        {
            Dispose( false );
        }
    }
}
