/*
 * Lists every payment type iikoFront reports as a selectable item named after it. An item is
 * checked when its exact name appears in the config's active payment types.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.App.Models;

namespace Plugin.App.UI.Models
{
    internal static class PaymentListCreator
    {
        public static List<PaymentListItem> GetList(IConfig config)
        {
            return PluginContext.Operations.GetPaymentTypes()
                .Select(type => new PaymentListItem
                {
                    ItemValue = type.Name,
                    IsSelected = config.ActivePaymentTypes.Contains(type.Name),
                })
                .ToList();
        }
    }
}
