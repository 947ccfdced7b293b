/*
 * Extension methods over host orders. They store and read a JSON record under the order's id in
 * the order's external data, which carries the check UUID and a processed flag. They also test the
 * order's payments against the configured active payment types. GetSellData builds an ATOL sell
 * request from the order's items, payments, customer and company settings, and the ATOL client's
 * FFD version decides whether the V4 or V5 model is used. Any failure while building the request
 * is logged and turns into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Extensions;
using AtolRestClient.Common.Models;
using AtolRestClient.ClientV4.Enums;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;
using Vat = AtolRestClient.Common.Models.Vat;
using Payment = AtolRestClient.Common.Models.Payment;

namespace Plugin.App.Extensions
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Writes a record with WasProcessed true and the given Uuid as indented JSON under the
        /// order-id key, then submits it with the plugin credentials. Errors are logged and
        /// swallowed, so the caller cannot tell whether the data was saved.
        /// </summary>
        public static void SetCheckUuid( this IOrder order, string uuid )
        {
            try
            {
                // Re-reads the order by id, and the edit session receives this instance rather
                // than the caller's object.
                var orderById = PluginContext.Operations.GetOrderById( order.Id );
                var session = PluginContext.Operations.CreateEditSession();
                var orderData = new OrderExternalData
                {
                    WasProcessed = true,
                    Uuid = uuid,
                };

                session.AddOrderExternalData( orderById.Id.ToString(), orderData.ToJson( Newtonsoft.Json.Formatting.Indented ), true, orderById );
                PluginContext.Operations.SubmitChanges( PluginContext.Credentials, session );
            }
            catch ( Exception ex )
            {
                PluginContext.Logger.Error( ex, ex.Message );
            }
        }

        /// <summary>
        /// Returns null when nothing is stored under the key or the record has no Uuid. Unlike
        /// WasProcessed there is no try block, so malformed JSON propagates to the caller.
        /// </summary>
        public static string GetCheckUuid( this IOrder order )
        {
            var orderDataJson = PluginContext.Operations.TryGetOrderExternalDataByKey( order, order.Id.ToString() );

            var orderData = orderDataJson?.GetObjectFromJson<OrderExternalData>();

            return orderData?.Uuid;
        }

        /// <summary>
        /// Uses the same key as SetCheckUuid but leaves Uuid unset in the record it writes.
        /// </summary>
        public static void SetWasProcessed( this IOrder order )
        {
            try
            {
                var orderById = PluginContext.Operations.GetOrderById( order.Id );
                var session = PluginContext.Operations.CreateEditSession();
                var orderData = new OrderExternalData { WasProcessed = true };

                session.AddOrderExternalData( orderById.Id.ToString(), orderData.ToJson( Newtonsoft.Json.Formatting.Indented ), true, orderById );
                PluginContext.Operations.SubmitChanges( PluginContext.Credentials, session );
            }
            catch ( Exception ex )
            {
                PluginContext.Logger.Error( ex, ex.Message );
            }
        }

        /// <summary>
        /// Yields false when no record is stored, when the record says false, or when reading or
        /// parsing throws.
        /// </summary>
        public static bool WasProcessed( this IOrder order )
        {
            try
            {
                var orderDataJson = PluginContext.Operations.TryGetOrderExternalDataByKey( order, order.Id.ToString() );
                var orderData = orderDataJson?.GetObjectFromJson<OrderExternalData>();

                return orderData != null && orderData.WasProcessed;
            }
            catch ( Exception ex )
            {
                PluginContext.Logger.Error( ex, ex.Message );
                return false;
            }
        }

        /// <summary>
        /// Compares each payment's type name with the configured list. An order with no payments
        /// gives false.
        /// </summary>
        public static bool HasActivePayment( this IOrder order )
        {
            return order.Payments.Any( p => PluginContext.Config.ActivePaymentTypes.Contains( p.Type.Name ) );
        }

        /// <summary>
        /// Only the first linked customer is used, and an order with no customers yields null.
        /// </summary>
        public static Resto.Front.Api.Data.Brd.IClient GetCustomer( this IOrder order )
        {
            if ( order.CustomerIds.Any() )
            {
                return PluginContext.Operations.GetClientById( order.CustomerIds.First() );
            }

            return null;
        }

        /// <summary>
        /// Maps each order line to one or more receipt positions. The sale and the refund request
        /// differ only in ExternalId. Callers must handle a null result.
        /// </summary>
        public static ISellData GetSellData( this IOrder order, bool isRefund = false )
        {
            try
            {
                var customer = order.GetCustomer();
                // Falls back to a fixed placeholder address when there is no customer or the
                // customer has no email, so Client.Email is never null.
                var email = customer?.Emails.FirstOrDefault()?.Value ?? "noreply@receipt.example";
                var client = new Client
                {
                    Email = email,
                };
                var company = new Company
                {
                    Email = PluginContext.Config.Email,
                    Sno = PluginContext.Config.Sno,
                    Inn = PluginContext.Config.Inn,
                    PaymentAddress = PluginContext.Config.Address,
                };

                // Payments map one-to-one: the payment kind goes through the converter and the sum
                // is copied.
                var payments = order.Payments.Select( p => new Payment
                {
                    PaymentType = IikoToAtolConverters.IikoToAtolPaymentTypeConverter( p.Type.Kind ),
                    Sum = p.Sum,
                } ).ToList();

                // FFD 1.05 selects the V4 request model; every other version takes the V5 branch
                // below.
                if ( PluginContext.AtolClient.FFDVersion == FFDVersion.FFD_1_05 )
                {
                    var positions = new List<Position>();

                    foreach ( var item in order.Items )
                    {
                        switch ( item )
                        {
                            // A product line adds its own position, then one position per assigned
                            // modifier, with the product's amount passed as the modifier quantity.
                            case IOrderProductItem productItem:
                                positions.Add( productItem.GetPositionV4() );

                                if ( productItem.AssignedModifiers != null )
                                {
                                    productItem.AssignedModifiers.ToList().ForEach( modifier =>
                                    {
                                        positions.Add( modifier.GetPositionV4( productItem.Amount ) );
                                    } );
                                }
                                break;

                            case IOrderServiceItem serviceItem:
                                positions.Add( serviceItem.GetPositionV4() );
                                break;

                            // A compound line adds its primary and secondary components when
                            // present, then its common modifiers, all with the compound item's
                            // amount as quantity.
                            case IOrderCompoundItem orderCompoundItem:

                                if ( orderCompoundItem.PrimaryComponent != null )
                                {
                                    positions.Add( orderCompoundItem.PrimaryComponent.GetPositionV4( orderCompoundItem.Amount ) );
                                }
                                if ( orderCompoundItem.SecondaryComponent != null )
                                {
                                    positions.Add( orderCompoundItem.SecondaryComponent.GetPositionV4( orderCompoundItem.Amount ) );
                                }

                                if ( orderCompoundItem.CommonModifiers != null )
                                {
                                    orderCompoundItem.CommonModifiers.ToList().ForEach( modifier =>
                                    {
                                        positions.Add( modifier.GetPositionV4( orderCompoundItem.Amount ) );
                                    } );
                                }
                                break;

                            // Any other line kind shows an error in the host UI, logs the item
                            // JSON and config, and throws. The throw is caught below, so the whole
                            // method returns null and no request is built.
                            default:
                                var errorMessage = "Не удалось обработать позицию в заказе, чек не будет фискализирован";
                                PluginContext.Operations.AddErrorMessage( errorMessage, "Плагин Атол" );
                                PluginContext.Logger.Error( "ErrorMessage {ErrorMessage}\nPosition {Position}\nConfig {Config}", errorMessage, item.ToJson( Newtonsoft.Json.Formatting.Indented ), PluginContext.Config );
                                throw new Exception( errorMessage );
                        }
                    }

                    // When an agent type is configured, every position gets one shared supplier
                    // object holding the host restaurant's tax id and name and the provider phone,
                    // and its VAT is reset to none.
                    if ( PluginContext.Config.AgentType != null )
                    {
                        var restaurant = PluginContext.Operations.GetHostRestaurant();
                        var supplierInfo = new SupplierInfo { Inn = restaurant.TaxId, Name = restaurant.Name, Phones = new List<string> { PluginContext.Config.ProviderPhone } };

                        positions.ForEach( position =>
                        {
                            position.SupplierInfo = supplierInfo;
                            position.Vat = new Vat { VatType = VatType.None };
                        } );
                    }

                    // Vats are computed after the agent override, so they reflect it. Total is the
                    // sum of position sums: for example, positions of 150 and 50 give 200,
                    // whatever the payments add up to.
                    var receipt = new SellDataV4
                    {
                        Receipt = new Receipt
                        {
                            Client = client,
                            Company = company,
                            Items = positions,
                            Payments = payments,
                            Vats = VatsHelper.GetVats( positions ),
                            Total = positions.Sum( p => p.Sum ),
                        },
                        Service = new Service { CallbackUrl = "" },
                        Timestamp = DateTime.Now,
                        ExternalId = !isRefund ? order.Id.ToString() : $"{order.Id}_refund",
                    };

                    if ( PluginContext.Config.AgentType != null )
                    {
                        receipt.AgentInfo = new AgentInfo { Type = PluginContext.Config.AgentType.Value };
                    }

                    return receipt;
                }
                else
                {
                    // The V5 branch maps lines the same way but with V5 positions. Its receipt
                    // carries no Vats list, no Service and no agent or supplier data.
                    var positions = new List<AtolRestClient.ClientV5.Model.Position>();

                    foreach ( var item in order.Items )
                    {
                        switch ( item )
                        {
                            case IOrderProductItem productItem:
                                positions.Add( productItem.GetPositionV5() );

                                if ( productItem.AssignedModifiers != null )
                                {
                                    productItem.AssignedModifiers.ToList().ForEach( modifier =>
                                    {
                                        positions.Add( modifier.GetPositionV5( productItem.Amount ) );
                                    } );
                                }
                                break;

                            case IOrderServiceItem serviceItem:
                                positions.Add( serviceItem.GetPositionV5() );
                                break;

                            case IOrderCompoundItem orderCompoundItem:

                                if ( orderCompoundItem.PrimaryComponent != null )
                                {
                                    positions.Add( orderCompoundItem.PrimaryComponent.GetPositionV5( orderCompoundItem.Amount ) );
                                }
                                if ( orderCompoundItem.SecondaryComponent != null )
                                {
                                    positions.Add( orderCompoundItem.SecondaryComponent.GetPositionV5( orderCompoundItem.Amount ) );
                                }

                                if ( orderCompoundItem.CommonModifiers != null )
                                {
                                    orderCompoundItem.CommonModifiers.ToList().ForEach( modifier =>
                                    {
                                        positions.Add( modifier.GetPositionV5( orderCompoundItem.Amount ) );
                                    } );
                                }
                                break;

                            default:
                                var errorMessage = "Не удалось обработать позицию в заказе, чек не будет фискализирован";
                                PluginContext.Operations.AddErrorMessage( errorMessage, "Плагин Атол" );
                                PluginContext.Logger.Error( "ErrorMessage {ErrorMessage}\nPosition {Position}\nConfig {Config}", errorMessage, item.ToJson( Newtonsoft.Json.Formatting.Indented ), PluginContext.Config );
                                throw new Exception( errorMessage );
                        }
                    }

                    var receipt = new AtolRestClient.ClientV5.Model.SellDataV5
                    {
                        Receipt = new AtolRestClient.ClientV5.Model.Receipt
                        {
                            Client = client,
                            Company = company,
                            Items = positions,
                            Payments = payments,
                            Total = positions.Sum( p => p.Sum ),
                        },
                        Timestamp = DateTime.Now,
                        ExternalId = !isRefund ? order.Id.ToString() : $"{order.Id}_refund",
                    };

                    return receipt;
                }
            }
            catch ( Exception ex )
            {
                // Every exception ends here, including the deliberate one for an unknown line
                // kind.
                PluginContext.Logger.Error( ex, ex.Message );
                return null;
            }
        }
    }
}
