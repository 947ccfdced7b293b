/*
 * String helpers: JSON deserialization through Newtonsoft, and wrapping text in a qrcode XML
 * element with small size and medium correction.
 */
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Plugin.App.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The JSON literal null yields null, and malformed JSON throws.
        /// </summary>
        public static T GetObjectFromJson<T>( this string source ) where T : class
        {
            return JsonConvert.DeserializeObject<T>( source );
        }

        public static XElement GetQrCode( this string source )
        {
            return new XElement( "qrcode",
                              new XAttribute( "size", "small" ),
                              new XAttribute( "correction", "medium" ),
                              source );
        }
    }
}
