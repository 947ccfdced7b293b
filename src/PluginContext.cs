/*
 * Static service locator over a Ninject kernel: each property resolves its service from the kernel
 * on every read. Initialize adds the bindings for the logger, config, per-version check caches and
 * queues and the ATOL client, all as singletons. Each of these is created on first resolution and
 * then shared. Initialize must run before any of those properties are read; EntryPoint calls it
 * once at startup.
 */
using System;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.ClientV5.Model;
using AtolRestClient.Common;
using AtolRestClient.Common.Extensions;
using Awesome.Iiko.Cache;
using Ninject;
using Plugin.App.DependencyInjection.Controllers;
using Plugin.App.DependencyInjection.Modules;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin
{
    public static class PluginContext
    {
        /// <summary>
        /// The controller and its kernel are made when the class is first used, before Initialize
        /// adds its bindings.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());
        
        public static IKernel Kernel => Controller.Kernel;
        
        public static ILog IikoLogger => Get<ILog>();

        public static ILogger Logger => Get<ILogger>();
        public static ICredentials Credentials => Get<ICredentials>();
        public static IServiceProvider Services => Get<IServiceProvider>();
        public static ILicensingService Licensing => Get<ILicensingService>();
        public static IOperationService Operations => Get<IOperationService>();
        public static INotificationService Notifications => Get<INotificationService>();
        public static IPluginIntegrationService Integration => Get<IPluginIntegrationService>();
        public static IConfig Config => Get<IConfig>();
        
        public static ICache<CheckData<SellDataV4>> CheckDataCacheV4 => Get<ICache<CheckData<SellDataV4>>>();
        public static ICachedQueue<CheckData<SellDataV4>> CheckDataQueueV4 => Get<ICachedQueue<CheckData<SellDataV4>>>();
        
        public static ICache<CheckData<SellDataV5>> CheckDataCacheV5 => Get<ICache<CheckData<SellDataV5>>>();
        public static ICachedQueue<CheckData<SellDataV5>> CheckDataQueueV5 => Get<ICachedQueue<CheckData<SellDataV5>>>();
        
        public static IAtolClient AtolClient => Get<IAtolClient>();

        public static T Get<T>()
        {
            return Kernel.Get<T>();
        }
        
        public static void Initialize()
        {
            InitializeLogger();

            // ConfigLoader.ConfigLoad runs once, on the first read of Config; later reads return
            // that same object, which is the one the editor's Save changes.
            Kernel.Bind<IConfig>().ToMethod(context => ConfigLoader.ConfigLoad()).InSingletonScope();

            // The cache lives in the front's data storage directory under its own region name, so
            // V4 and V5 checks are stored apart; the clean interval is fourteen days.
            Kernel.Bind<ICache<CheckData<SellDataV4>>>()
                .ToMethod(context =>
                    new CacheBuilder()
                        .SetFolderPath(Integration.GetDataStorageDirectoryPath())
                        .SetRegionName(nameof(CheckDataCacheV4))
                        .SetLogger(Logger)
                        .SetCleanInterval(TimeSpan.FromDays(14))
                        .GetCache<CheckData<SellDataV4>>()
                )
                .InSingletonScope();
            
            // The queue is built on the V4 cache singleton resolved through CheckDataCacheV4.
            Kernel.Bind<ICachedQueue<CheckData<SellDataV4>>>()
                .ToMethod(context =>
                    new CachedQueue<CheckData<SellDataV4>>(CheckDataCacheV4)
                )
                .InSingletonScope();

            Kernel.Bind<ICache<CheckData<SellDataV5>>>()
                .ToMethod(context =>
                    new CacheBuilder()
                        .SetFolderPath(Integration.GetDataStorageDirectoryPath())
                        .SetRegionName(nameof(CheckDataCacheV5))
                        .SetLogger(Logger)
                        .SetCleanInterval(TimeSpan.FromDays(14))
                        .GetCache<CheckData<SellDataV5>>()
                )
                .InSingletonScope();

            Kernel.Bind<ICachedQueue<CheckData<SellDataV5>>>()
                .ToMethod(context =>
                    new CachedQueue<CheckData<SellDataV5>>(CheckDataCacheV5)
                )
                .InSingletonScope();
            
            // The client takes the ATOL settings from Config at first resolution and is kept as a
            // singleton after that.
            Kernel.Bind<IAtolClient>()
                .ToMethod(context =>
                    new AtolClient(Config.GetAtolConfig(), Logger)
                )
                .InSingletonScope();
        }

        /// <summary>
        /// Logs go to Sentry and to the front's log sink; every event carries the project, source,
        /// release version and release type as properties.
        /// </summary>
        private static void InitializeLogger()
        {
            Kernel.Bind<ILogger>()
                .ToMethod(context => new LoggerConfiguration()
                    .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                    .Enrich.WithProperty("SourceName", Consts.SourceName)
                    .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                    .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                    .WriteTo
                    .Sentry((o) =>
                    {
                        o.Dsn = "<SENTRY_DSN>";
                        o.SendDefaultPii = true;
                        o.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                        o.Environment = Consts.ReleaseType;
                        o.Release = Consts.ReleaseVersion;
                        // Only Warning and above becomes Sentry breadcrumbs or events.
                        o.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Warning;
                        o.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                        o.DefaultTags.Add("ProjectName", Consts.ProjectName);
                        o.DefaultTags.Add("SourceName", Consts.SourceName);
                        o.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                        o.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    })
                    .WriteTo
                    .IikoSink()
                    .CreateLogger()
                )
                .InSingletonScope();
        }
    }
}
