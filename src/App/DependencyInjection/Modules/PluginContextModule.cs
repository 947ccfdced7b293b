/*
 * Binds the host API's log, service provider, operation, notification and integration services for
 * Ninject by reading PluginContext on each resolve. ICredentials is bound by authenticating with
 * the configured user PIN.
 */
using Ninject.Modules;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.App.DependencyInjection.Modules
{
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            this.Bind<ILog>().ToMethod( context => Resto.Front.Api.PluginContext.Log );
            // With the default transient scope, each resolve of ICredentials calls the method
            // again and so runs a new PIN authentication.
            this.Bind<ICredentials>().ToMethod( context => Resto.Front.Api.PluginContext.Operations.AuthenticateByPin( PluginContext.Config.IikoUserPin ) );
            this.Bind<System.IServiceProvider>().ToMethod( context => Resto.Front.Api.PluginContext.Services );
            this.Bind<IOperationService>().ToMethod( context => Resto.Front.Api.PluginContext.Operations );
            this.Bind<INotificationService>().ToMethod( context => Resto.Front.Api.PluginContext.Notifications );
            this.Bind<IPluginIntegrationService>().ToMethod( context => Resto.Front.Api.PluginContext.Integration );
        }
    }
}
