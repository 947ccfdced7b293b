// Replacement for AtolRestClient, which is not served here: the models, enums and extensions of the
// ATOL Online API that the plug-in uses, with only the members it sets or reads.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace AtolRestClient.Common.Enums
{
    public enum FFDVersion
    {
        FFD_1_05,
        FFD_1_2
    }

    [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
    public enum Sno
    {
        Osn,
        UsnIncome,
        UsnIncomeOutcome,
        Esn,
        Patent
    }

    [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
    public enum VatType
    {
        None,
        [EnumMember(Value = "vat0")] Percent_0,
        [EnumMember(Value = "vat10")] Percent_10,
        [EnumMember(Value = "vat20")] Percent_20
    }

    [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
    public enum PaymentMethod
    {
        [EnumMember(Value = "full_payment")] Full
    }

    public enum PaymentType
    {
        Cash = 0,
        Electronic = 1,
        Prepaid = 2,
        Credit = 3,
        Other = 4
    }
}

namespace AtolRestClient.ClientV4.Enums
{
    [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
    public enum AgentType
    {
        BankPayingAgent,
        BankPayingSubagent,
        PayingAgent,
        PayingSubagent,
        Attorney,
        CommissionAgent,
        Another
    }

    [JsonConverter(typeof(StringEnumConverter), typeof(SnakeCaseNamingStrategy))]
    public enum PaymentObject
    {
        [EnumMember(Value = "commodity")] Product,
        [EnumMember(Value = "service")] Service
    }
}

namespace AtolRestClient.Common.Models
{
    public class ClientConfig
    {
        public string GroupCode { get; set; }
        public string Login { get; set; }
        public string Pwd { get; set; }
        public string AtolBaseUrl { get; set; }
        public FFDVersion FFDVersion { get; set; }
    }

    public interface ISellData
    {
        string ExternalId { get; }
    }

    public class Client
    {
        public string Email { get; set; }
    }

    public class Company
    {
        public string Email { get; set; }
        public Sno Sno { get; set; }
        public string Inn { get; set; }
        public string PaymentAddress { get; set; }
    }

    public class Payment
    {
        [JsonProperty("type")]
        public PaymentType PaymentType { get; set; }
        public decimal Sum { get; set; }
    }

    public class Vat
    {
        [JsonProperty("type")]
        public VatType VatType { get; set; }
        public decimal Sum { get; set; }
    }

    public class AtolError
    {
        public int Code { get; set; }
        public string Text { get; set; }
    }

    public class ErrorResponse
    {
        public AtolError Error { get; set; }
    }

    public class ReportPayload
    {
        public decimal Total { get; set; }
        public string FnNumber { get; set; }
        public long FiscalDocumentNumber { get; set; }
        public long FiscalDocumentAttribute { get; set; }
        public DateTime ReceiptDatetime { get; set; }
    }

    public class AtolResponse
    {
        public string Uuid { get; set; }
        public string Status { get; set; }
        [JsonProperty("error")]
        public AtolError AtolError { get; set; }
        public ReportPayload Payload { get; set; }
    }
}

namespace AtolRestClient.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object value, Formatting formatting = Formatting.None)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }

        public static T CloneObject<T>(this object value)
        {
            return JsonConvert.DeserializeObject<T>(value.ToJson());
        }
    }
}

namespace AtolRestClient.ClientV4.Model
{
    public class Position
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public string MeasurementUnit { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public PaymentObject PaymentObject { get; set; }
        public decimal Sum { get; set; }
        public Vat Vat { get; set; }
        public SupplierInfo SupplierInfo { get; set; }
    }

    public class SupplierInfo
    {
        public string Inn { get; set; }
        public string Name { get; set; }
        public List<string> Phones { get; set; }
    }

    public class AgentInfo
    {
        public AgentType Type { get; set; }
    }

    public class Service
    {
        public string CallbackUrl { get; set; }
    }

    public class Receipt
    {
        public Client Client { get; set; }
        public Company Company { get; set; }
        public List<Position> Items { get; set; }
        public List<Payment> Payments { get; set; }
        public ICollection<Vat> Vats { get; set; }
        public decimal Total { get; set; }
    }

    public class SellDataV4 : ISellData
    {
        public string ExternalId { get; set; }
        public Receipt Receipt { get; set; }
        public Service Service { get; set; }
        public DateTime Timestamp { get; set; }
        public AgentInfo AgentInfo { get; set; }
    }
}

namespace AtolRestClient.ClientV5.Model
{
    public class Position
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public int Measure { get; set; }
        public PaymentMethod PaymentMethod { get; set; }
        public int PaymentObject { get; set; }
        public decimal Sum { get; set; }
        public Vat Vat { get; set; }
    }

    public class Receipt
    {
        public Client Client { get; set; }
        public Company Company { get; set; }
        public List<Position> Items { get; set; }
        public List<Payment> Payments { get; set; }
        public decimal Total { get; set; }
    }

    public class SellDataV5 : ISellData
    {
        public string ExternalId { get; set; }
        public Receipt Receipt { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
