/*
 * Compile-time plugin settings: license module id, default user PIN, logging endpoints, config
 * file and folder names, the ATOL base URL and release identifiers.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string IikoUserPin = "753159";
        public const string SentryDsn = "your-sentry-dsn";
        public const string ElkUrl = "https://elk.example";
        public const string ConfigFileName = "atol_config.json";
        public const string IikoPluginsFolderName = "Plugins";
        public const string PluginFolderName = "Resto.Front.Api.AtolPlugin";
        public const string AtolBaseUrl = "https://online.atol.ru";
        /// <summary>
        /// Const values are copied into referencing assemblies at compile time, so changing them
        /// requires rebuilding those assemblies.
        /// </summary>
        public const string ReleaseVersion = "0.2.0";
        public const string ReleaseType = "prod";
        public const string ProjectName = "iiko-atol";
        public const string SourceName = "plugin";
        public const string PluginName = "AtolPlugin";
    }
}
