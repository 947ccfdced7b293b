/*
 * Builds the REST client's connection settings from the plugin configuration. Group code,
 * credentials and document format version are copied from it, while the base address always comes
 * from a constant.
 */
using AtolRestClient.Common.Models;
using Plugin.App.Models;

namespace Plugin.App.Extensions
{
    public static class ConfigExtensions
    {
        public static ClientConfig GetAtolConfig(this IConfig pluginConfig)
        {
            return new ClientConfig()
            {
                GroupCode = pluginConfig.GroupCode,
                Login = pluginConfig.Login,
                Pwd = pluginConfig.Pwd,
                AtolBaseUrl = Consts.AtolBaseUrl,
                FFDVersion = pluginConfig.FFDVersion
            };
        }
    }
}
