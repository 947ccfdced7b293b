/*
 * Adds a button to the closed-order screen that prints a slip with the fiscal data of the order's
 * ATOL receipt. The handler takes the uuid stored on the order and asks ATOL for the report. It
 * prints the total, fiscal numbers, date and a QR code. A missing uuid or payload shows an error
 * message instead of printing, and any exception is logged and not rethrown.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Plugin.App.Extensions;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Processors
{
    public class PrintCheckProcessor : IDisposable
    {
        private readonly IDisposable subscription;

        internal PrintCheckProcessor()
        {
            subscription = PluginContext.Integration.AddButtonToClosedOrderScreen("Печать чека Атол", PrintCheck);
        }

        private void PrintCheck(IOrder order)
        {
            try
            {
                var uuid = order.GetCheckUuid();
                // A null uuid means the order's receipt was never sent.
                if (uuid == null)
                {
                    PluginContext.Operations.AddErrorMessage("Чек заказа не был отправлен на фискализацию", "Плагин Атол");
                    return;
                }

                var report = PluginContext.AtolClient.GetReport(uuid);
                var payload = report.Data?.Payload;
                // No payload means ATOL has no finished receipt yet; the message shows ATOL's
                // error text when there is one, otherwise a fallback.
                if (payload == null)
                {
                    PluginContext.Operations.AddErrorMessage(report.Data?.AtolError?.Text ?? "Чек еще не фискализирован", "Плагин Атол");
                    return;
                }

                // Invariant culture keeps a point as the decimal separator whatever the machine's
                // locale, so 460 becomes "460.00" in both the slip and the QR string.
                var total = payload.Total.ToString("0.00", CultureInfo.InvariantCulture);
                var qrCode = $"t={payload.ReceiptDatetime:yyyyMMddTHHmm}&s={total}&fn={payload.FnNumber}&i={payload.FiscalDocumentNumber}&fp={payload.FiscalDocumentAttribute}&n=1";

                PluginContext.Operations.Print(new XElement("doc",
                    new XElement("center", "Кассовый чек"),
                    Pair("Итог", total),
                    Pair("ФН", payload.FnNumber),
                    Pair("ФД", payload.FiscalDocumentNumber),
                    Pair("ФП", payload.FiscalDocumentAttribute),
                    Pair("Дата", payload.ReceiptDatetime.ToString("dd.MM.yyyy HH:mm")),
                    qrCode.GetQrCode()));
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Builds one pair element with a left label and a right value, both stored as attributes.
        /// </summary>
        private static XElement Pair(string left, object right)
        {
            return new XElement("pair", new XAttribute("left", left), new XAttribute("right", right));
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
