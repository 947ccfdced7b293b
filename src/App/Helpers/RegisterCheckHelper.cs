/*
 * Sends a sale or refund check to the fiscal REST client with a bounded number of retries and maps
 * the response to a yes/no outcome. True means the check needs no further sending: it was
 * accepted, rejected as bad data, or already added. False means the attempts ran out or a
 * disabling error occurred, and callers then queue the check. Some error codes switch the plugin
 * off through the shared config.
 */
using System.Threading;
using AtolRestClient.Common.Models;
using System;
using RestSharp;
using Plugin.App.Extensions;

namespace Plugin.App.Helpers
{
    public class RegisterCheckHelper
    {
        public static bool Register(ISellData sellData, int tryCount, bool isRefund = false)
        {
            for (int i = 0; i < tryCount; i++)
            {
                var response = isRefund
                    ? PluginContext.AtolClient.RegisterSellRefund(sellData)
                    : PluginContext.AtolClient.RegisterSell(sellData);

                // The body is also parsed as a separate error object. This covers responses that
                // carry an error without a usable Data payload.
                var error = response?.Content?.GetObjectFromJson<ErrorResponse>();

                // A returned UUID means the service accepted the check.
                if (response.Data?.Uuid != null)
                {
                    if (isRefund == false)
                    {
                        // The refund test is always false inside this branch, so ExternalId is
                        // parsed as a whole GUID to find the order that stores the UUID.
                        var orderGuid = isRefund ? Guid.Parse(sellData.ExternalId.Split(new[] { '_' })[0]) : Guid.Parse(sellData.ExternalId);
                        var order = PluginContext.Operations.GetOrderById(orderGuid);
                        order.SetCheckUuid(response.Data.Uuid);
                        var text = $"Чек оотправлен на фискализацию. Uuid {response.Data.Uuid}.";
                        PluginContext.Logger.Information(text);
                    }
                    else
                    {
                        var text = $"Чек отмены заказа отправлен на фискализацию. Uuid {response.Data?.Uuid}";
                        PluginContext.Logger.Information(text);
                        PluginContext.Operations.AddNotificationMessage(text, "Плагин Атол");
                    }

                    return true;
                }
                else if (response.Data?.AtolError != null)
                {
                    PluginContext.Logger.Error(response.Data.AtolError.Text);

                    // Codes 10 or 20 disable the plugin and return false at once, without further
                    // attempts.
                    if (response.Data.AtolError?.Code == 10 ||
                        error.Error.Code == 20)
                    {
                        PluginContext.Config.IsEnabled = false;
                        PluginContext.Operations.AddErrorMessage($"{response.Data.AtolError.Text}\nПлагин отключен", "Плагин Атол");
                        return false;
                    }
                    else if (response.Data.AtolError.Code == 0 ||
                             response.Data.AtolError.Code == 1 ||
                             response.Data.AtolError.Code == 13 ||
                             response.Data.AtolError.Code == 31 ||
                             response.Data.AtolError.Code == 32 ||
                             response.Data.AtolError.Code == 40)
                    {
                        // These codes are treated as rejected check data. The user is told, and
                        // true is returned so the check is not queued again.
                        PluginContext.Operations.AddErrorMessage(response.Data.AtolError.Text ?? "", "Плагин Атол");
                        PluginContext.Logger.Error("Uncorrect check data: " + response.Data.AtolError.Text);
                        return true;
                    }
                    else if (response.Data.AtolError?.Code == 33)
                    {
                        // Code 33 also returns true, so the check is not sent again.
                        PluginContext.Logger.Error("Was added: " + response.Data.AtolError.Text);
                        return true;
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage(response.Data.AtolError.Text ?? "", "Плагин Атол");
                        PluginContext.Logger.Error($"Unknow error: code {response.Data.AtolError.Code}\n{response.Data.AtolError.Text}");
                    }
                }
                else if (error != null)
                {
                    // These codes from the parsed error body disable the plugin. Unlike the
                    // AtolError path, the loop keeps retrying afterwards.
                    if (error.Error.Code == 0 ||
                        error.Error.Code == 1 ||
                        error.Error.Code == 12 ||
                        error.Error.Code == 13 ||
                        error.Error.Code == 21 ||
                        error.Error.Code == 40)
                    {
                        PluginContext.Config.IsEnabled = false;
                        PluginContext.Operations.AddErrorMessage($"{error.Error.Text}\nПлагин отключен", "Плагин Атол");
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage(error.Error.Text ?? "", "Плагин Атол");
                    }

                    PluginContext.Logger.Error(error.Error.Text);
                }
                else if (response.ErrorException != null)
                {
                    PluginContext.Logger.Error(response.ErrorException, response.ErrorException.Message);
                }

                // Every attempt that did not return is logged here and followed by a 3-second
                // pause. With tryCount 10, a failing check blocks the caller for about 30 seconds.
                PluginContext.Logger.Error($"StatusCode: {response.StatusCode}\nContent: {response.Content}");

                Thread.Sleep(3000);
            }

            // Reached only when every attempt failed without returning. With tryCount 0, no
            // request is made at all.
            return false;
        }
    }
}
