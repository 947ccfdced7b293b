/*
 * Reads the plug-in settings as JSON from the file at ConfigPathHelper's path. A missing file is
 * logged as a warning and yields a default Config, whose IsEnabled is false.
 */
using System.IO;
using Plugin.App.Extensions;
using Plugin.App.Models;

namespace Plugin.App.Helpers
{
    public static class ConfigLoader
    {
        public static IConfig ConfigLoad()
        {
            var path = ConfigPathHelper.GetPath();
            if (!File.Exists(path))
            {
                PluginContext.Logger.Warning("Config file {Path} not found, the plugin is disabled", path);
                return new Config();
            }

            return File.ReadAllText(path).GetObjectFromJson<Config>();
        }
    }
}
