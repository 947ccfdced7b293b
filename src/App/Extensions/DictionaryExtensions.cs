/*
 * Filters a string dictionary down to the entries whose key and value both contain non-whitespace
 * text. The result is a new dictionary, and the input is not modified.
 */
using System.Collections.Generic;
using System.Linq;

namespace Plugin.App.Extensions
{
    public static class DictionaryExtensions
    {
        public static IDictionary<string, string> GetWithoutNull(this IDictionary<string, string> value)
        {
            return
                value
                .Where(item => !string.IsNullOrWhiteSpace(item.Key))
                .Where(item => !string.IsNullOrWhiteSpace(item.Value))
                .ToDictionary(item => item.Key, i => i.Value);
        }
    }
}
