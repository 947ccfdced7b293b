/*
 * Builds the receipt's VAT totals from its positions, producing one entry per VAT type present.
 * The order is 10 %, 20 %, 0 %, then no VAT.
 */
using System.Collections.Generic;
using System.Linq;
using AtolRestClient.Common.Enums;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Models;

namespace Plugin.App.Helpers
{
    public class VatsHelper
    {
        internal static ICollection<Vat> GetVats(List<Position> positions)
        {
            List<Vat> vats = new List<Vat>();
            var sum10 = positions.Where(position => position.Vat.VatType == VatType.Percent_10).Sum(position => position.Sum);
            if (sum10 > 0)
            {
                // Extracts the VAT contained in a gross sum and rounds it to 2 decimals using
                // decimal.Round's default banker's rounding. For example, 110 gives 110/110*10 =
                // 10.00, and 100 gives 0.8333…*20 = 16.67 at the 20 % rate.
                var vat = decimal.Round((sum10 / 110) * 10, 2);
                vats.Add(new Vat { VatType = VatType.Percent_10, Sum = vat });
            }

            var sum20 = positions.Where(position => position.Vat.VatType == VatType.Percent_20).Sum(position => position.Sum);
            // A rate whose summed positions total zero or less gets no entry.
            if (sum20 > 0)
            {
                var vat = decimal.Round((sum20 / 120) * 20, 2);
                vats.Add(new Vat { VatType = VatType.Percent_20, Sum = vat });
            }

            // Zero-rate and no-VAT types get a single entry with sum 0 when any position uses
            // them. VAT types not tested here are left out.
            if (positions.Any(position => position.Vat.VatType == VatType.Percent_0))
                vats.Add(new Vat { VatType = VatType.Percent_0, Sum = 0 });

            if (positions.Any(position => position.Vat.VatType == VatType.None))
                vats.Add(new Vat { VatType = VatType.None, Sum = 0 });

            return vats;
        }
    }
}
