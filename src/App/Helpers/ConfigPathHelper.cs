/*
 * Builds the settings file path under the application's base directory, inside the folders named
 * by Consts.
 */
using System;
using System.IO;

namespace Plugin.App.Helpers
{
    public static class ConfigPathHelper
    {
        public static string GetPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Consts.IikoPluginsFolderName, Consts.PluginFolderName, Consts.ConfigFileName);
        }
    }
}
