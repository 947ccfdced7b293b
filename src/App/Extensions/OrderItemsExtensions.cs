/*
 * Converts host order lines into ATOL receipt positions, with one V4 and one V5 overload per line
 * kind. Each overload copies name, price and ResultSum, marks full payment, and derives VAT from
 * the tax percent and ResultSum. Quantity comes from the item's own amount for products, is fixed
 * at 1 for services, and for components and modifiers is the parent amount passed in. V4 uses enum
 * payment objects and unit names; V5 uses numeric PaymentObject codes and Measure 0.
 */
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Extensions;
using AtolRestClient.Common.Models;
using AtolRestClient.ClientV4.Enums;
using Newtonsoft.Json;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Vat = AtolRestClient.Common.Models.Vat;
using Position = AtolRestClient.ClientV5.Model.Position;
using Payment = AtolRestClient.Common.Models.Payment;

namespace Plugin.App.Extensions
{
    public static class OrderItemsExtensions
    {
        #region V4
        /// <summary>
        /// Sum is ResultSum rather than Price × Quantity, so the two can differ. VAT is derived
        /// from that same ResultSum.
        /// </summary>
        public static AtolRestClient.ClientV4.Model.Position GetPositionV4( this Resto.Front.Api.Data.Orders.IOrderProductItem orderProductItem )
        {
            return new AtolRestClient.ClientV4.Model.Position
            {
                Name = orderProductItem.Product.Name,
                Price = orderProductItem.Price,
                Quantity = orderProductItem.Amount,
                MeasurementUnit = orderProductItem.Product.MeasuringUnitName,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = PaymentObject.Product,
                Sum = orderProductItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderProductItem.TaxPercent, orderProductItem.ResultSum ),
            };
        }

        /// <summary>
        /// A service always counts as quantity 1 with unit "шт", while Price is still the item's
        /// price. A null Service gives an empty name.
        /// </summary>
        public static AtolRestClient.ClientV4.Model.Position GetPositionV4( this Resto.Front.Api.Data.Orders.IOrderServiceItem orderServiceItem )
        {
            return new AtolRestClient.ClientV4.Model.Position
            {
                Name = orderServiceItem.Service?.Name ?? string.Empty,
                Price = orderServiceItem.Price,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = PaymentObject.Service,
                Quantity = 1,
                MeasurementUnit = "шт",
                Sum = orderServiceItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderServiceItem.TaxPercent, orderServiceItem.ResultSum ),
            };
        }

        /// <summary>
        /// Quantity is the compound item's amount, not a component value. Product must be non-null
        /// because its name and unit are read, and the ?? only guards a null name.
        /// </summary>
        public static AtolRestClient.ClientV4.Model.Position GetPositionV4( this Resto.Front.Api.Data.Orders.IOrderCompoundItemComponent orderCompoundItemComponent, decimal amount )
        {
            return new AtolRestClient.ClientV4.Model.Position
            {
                Name = orderCompoundItemComponent.Product.Name ?? string.Empty,
                Price = orderCompoundItemComponent.Price,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = PaymentObject.Product,
                Quantity = amount,
                MeasurementUnit = orderCompoundItemComponent.Product.MeasuringUnitName,
                Sum = orderCompoundItemComponent.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderCompoundItemComponent.TaxPercent, orderCompoundItemComponent.ResultSum ),
            };
        }

        /// <summary>
        /// For example, a modifier on a product of amount 3 gets quantity 3, while Sum stays the
        /// modifier's own ResultSum.
        /// </summary>
        public static AtolRestClient.ClientV4.Model.Position GetPositionV4( this Resto.Front.Api.Data.Orders.IOrderModifierItem orderModifierItem, decimal amount )
        {
            return new AtolRestClient.ClientV4.Model.Position
            {
                Name = orderModifierItem.Product.Name ?? string.Empty,
                Price = orderModifierItem.Price,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = PaymentObject.Product,
                Quantity = amount,
                MeasurementUnit = orderModifierItem.Product.MeasuringUnitName,
                Sum = orderModifierItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderModifierItem.TaxPercent, orderModifierItem.ResultSum ),
            };
        }
        #endregion
        #region V5
        /// <summary>
        /// Products, components and modifiers all use PaymentObject code 1 in V5. Product.Name has
        /// no empty fallback here.
        /// </summary>
        public static Position GetPositionV5 ( this Resto.Front.Api.Data.Orders.IOrderProductItem orderProductItem )
        {
            return new Position
            {
                Name = orderProductItem.Product.Name,
                Price = orderProductItem.Price,
                Quantity = orderProductItem.Amount,
                Measure = 0,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = 1,
                Sum = orderProductItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderProductItem.TaxPercent, orderProductItem.ResultSum ),
            };
        }

        /// <summary>
        /// Services use PaymentObject code 4, with quantity fixed at 1 as in V4.
        /// </summary>
        public static Position GetPositionV5 ( this Resto.Front.Api.Data.Orders.IOrderServiceItem orderServiceItem )
        {
            return new Position
            {
                Name = orderServiceItem.Service?.Name ?? string.Empty,
                Price = orderServiceItem.Price,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = 4,
                Quantity = 1,
                Measure = 0,
                Sum = orderServiceItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderServiceItem.TaxPercent, orderServiceItem.ResultSum ),
            };
        }

        public static Position GetPositionV5 ( this Resto.Front.Api.Data.Orders.IOrderCompoundItemComponent orderCompoundItemComponent, decimal amount )
        {
            return new Position
            {
                Name = orderCompoundItemComponent.Product.Name ?? string.Empty,
                Price = orderCompoundItemComponent.Price,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = 1,
                Quantity = amount,
                Measure = 0,
                Sum = orderCompoundItemComponent.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderCompoundItemComponent.TaxPercent, orderCompoundItemComponent.ResultSum ),
            };
        }

        public static Position GetPositionV5 ( this Resto.Front.Api.Data.Orders.IOrderModifierItem orderModifierItem, decimal amount )
        {
            return new Position
            {
                Name = orderModifierItem.Product.Name ?? string.Empty,
                Price = orderModifierItem.Price,
                PaymentMethod = PaymentMethod.Full,
                PaymentObject = 1,
                Quantity = amount,
                Measure = 0,
                Sum = orderModifierItem.ResultSum,
                Vat = IikoToAtolConverters.IikoToAtolVatConverter( orderModifierItem.TaxPercent, orderModifierItem.ResultSum ),
            };
        }
        #endregion
    }
}
