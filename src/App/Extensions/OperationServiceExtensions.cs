/*
 * Prints an XML markup element as a document on the front terminal's document printer. Failures
 * are reported on screen and do not reach the caller.
 */
using System;
using System.Xml.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Organization.Sections;

namespace Plugin.App.Extensions
{
    public static class OperationServiceExtensions
    {
        public static void Print(this IOperationService operationService, XElement element)
        {
            // The null check sits outside the try, so this is the only error that propagates to
            // the caller.
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            var printer = operationService.TryGetDocumentPrinter(null, false);

            try
            {
                var document = new Document() { Markup = element };

                operationService.Print(printer, document, false);

                // The markup is logged only after Print returns without throwing.
                PluginContext.Logger.Information("Document print: {@DocumentMarkup}", document.Markup);
            }
            catch (Exception e)
            {
                PluginContext.Logger.Information("Печать чека не доступна из-за ошибки. Ошибка: {Error}", e.Message);
                operationService.AddErrorMessage($"Печать чека не доступна из-за ошибки. Ошибка: {e.Message}", "Принтер Атол", TimeSpan.FromSeconds(10));
            }
        }
    }
}
