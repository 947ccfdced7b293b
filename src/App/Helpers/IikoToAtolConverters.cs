/*
 * Maps iikoFront payment kinds and tax percents to the ATOL payment types and VAT models used in
 * receipts. Card becomes Electronic and Preliminary becomes Prepaid, and any kind without its own
 * case falls to Other.
 */
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Helpers
{
    public static class IikoToAtolConverters
    {
        public static PaymentType IikoToAtolPaymentTypeConverter(PaymentTypeKind kind)
        {
            switch (kind)
            {
                case PaymentTypeKind.Cash:
                    return PaymentType.Cash;
                case PaymentTypeKind.Card:
                    return PaymentType.Electronic;
                case PaymentTypeKind.Preliminary:
                    return PaymentType.Prepaid;
                case PaymentTypeKind.Credit:
                    return PaymentType.Credit;
                default:
                    return PaymentType.Other;
            }
        }

        /// <summary>
        /// The sum is taken as including VAT, so the tax is extracted as sum × rate / (100 + rate)
        /// and rounded to two places: 120 at 20% gives 20.00, and 100 at 10% gives 9.09. A null
        /// percent, or any other such as 18, is sent as None with zero tax.
        /// </summary>
        public static Vat IikoToAtolVatConverter(decimal? taxPercent, decimal sum)
        {
            switch (taxPercent)
            {
                case 0:
                    return new Vat { VatType = VatType.Percent_0, Sum = 0 };
                case 10:
                    return new Vat { VatType = VatType.Percent_10, Sum = decimal.Round(sum * 10 / 110, 2) };
                case 20:
                    return new Vat { VatType = VatType.Percent_20, Sum = decimal.Round(sum * 20 / 120, 2) };
                default:
                    return new Vat { VatType = VatType.None, Sum = 0 };
            }
        }
    }
}
