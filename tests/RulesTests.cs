using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AtolRestClient.ClientV4.Model;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Resto.Front.Api.Data.Payments;
using Xunit;

namespace Plugin.Tests
{
    public class RulesTests
    {
        [Fact]
        public void RegisterCheckHelperDoesNotRetryBadDataOrDuplicates()
        {
            using (var harness = new Harness())
            {
                harness.Start();
                // The stopwatch limits the whole test to three seconds, so neither the rejected
                // call nor the duplicate call waits before returning.
                var watch = Stopwatch.StartNew();
                // Paid 100 against a 460 receipt: Register returns true without sending, so such
                // data is not tried again, and it shows the payment-sum message.
                var underpaid = harness.NewOrder(paid: 100);
                harness.Front.Orders.Add(underpaid);
                Assert.True(RegisterCheckHelper.Register(underpaid.GetSellData(), 10));
                Assert.Empty(harness.Atol.Received);
                Assert.Contains(harness.Front.Messages, m => m.Contains("Сумма оплат не равна сумме чека"));

                var order = harness.NewOrder();
                harness.Front.Orders.Add(order);
                var sellData = order.GetSellData();
                // Registering the same sell data twice sends it once, both calls return true, and
                // the plug-in stays enabled.
                Assert.True(RegisterCheckHelper.Register(sellData, 10));
                Assert.True(RegisterCheckHelper.Register(sellData, 10));
                Assert.Single(harness.Atol.Received);
                Assert.True(watch.Elapsed.TotalSeconds < 3);
                Assert.True(PluginContext.Config.IsEnabled);
            }
        }

        [Fact]
        public void RegisterCheckHelperDisablesPluginOnWrongPasswordAndFailsWhenAtolIsDown()
        {
            using (var harness = new Harness(config => config.Pwd = "wrong"))
            {
                harness.Start();
                var order = harness.NewOrder();
                harness.Front.Orders.Add(order);

                // A wrong password makes Register return false and turns the plug-in off with a
                // two-line message. With the server disposed, Register also returns false and
                // nothing arrives.
                Assert.False(RegisterCheckHelper.Register(order.GetSellData(), 1));
                Assert.False(PluginContext.Config.IsEnabled);
                Assert.Contains(harness.Front.Messages, m => m.Contains("Неверный логин или пароль\nПлагин отключен"));

                harness.Atol.Dispose();
                Assert.False(RegisterCheckHelper.Register(order.GetSellData(), 1));
                Assert.Empty(harness.Atol.Received);
            }
        }

        [Fact]
        public void VatsAndPaymentTypesFollowAtolRules()
        {
            // Each converter call takes a rate and a tax-inclusive sum. 120 at 20% holds 20, 110
            // at 10% holds 10, rate 0 gives Percent_0 with 0, and no rate gives None.
            Assert.Equal("Percent_20:20 Percent_10:10 Percent_0:0 None:0", string.Join(" ", new[]
            {
                IikoToAtolConverters.IikoToAtolVatConverter(20, 120),
                IikoToAtolConverters.IikoToAtolVatConverter(10, 110),
                IikoToAtolConverters.IikoToAtolVatConverter(0, 50),
                IikoToAtolConverters.IikoToAtolVatConverter(null, 50),
            }.Select(v => $"{v.VatType}:{v.Sum}")));

            // Card maps to Electronic and Writeoff to Other.
            Assert.Equal("Cash Electronic Credit Other", string.Join(" ",
                new[] { PaymentTypeKind.Cash, PaymentTypeKind.Card, PaymentTypeKind.Credit, PaymentTypeKind.Writeoff }.Select(IikoToAtolConverters.IikoToAtolPaymentTypeConverter)));

            var positions = new List<Position>
            {
                new Position { Sum = 55, Vat = new Vat { VatType = VatType.Percent_10 } },
                new Position { Sum = 55.55m, Vat = new Vat { VatType = VatType.Percent_10 } },
                new Position { Sum = 120, Vat = new Vat { VatType = VatType.Percent_20 } },
                new Position { Sum = 10, Vat = new Vat { VatType = VatType.Percent_0 } },
                new Position { Sum = 10, Vat = new Vat { VatType = VatType.None } },
            };
            // Positions are summed per VAT type before tax is taken out. 55 + 55.55 = 110.55 at
            // 10% gives 110.55 × 10 / 110 = 10.05, 120 at 20% gives 20, and the zero-rate and
            // no-VAT groups give 0.
            Assert.Equal("Percent_10:10.05 Percent_20:20 Percent_0:0 None:0", string.Join(" ", VatsHelper.GetVats(positions).Select(v => $"{v.VatType}:{v.Sum}")));
        }
    }
}
