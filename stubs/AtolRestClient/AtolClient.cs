// Replacement for AtolRestClient's client, which is not served here: real HTTP to ATOL Online with RestSharp.
// The base URL is ClientConfig.AtolBaseUrl, or the environment variable ATOL_BASE_URL where it is set.
using System;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using RestSharp;
using Serilog;

namespace AtolRestClient.Common
{
    public interface IAtolClient
    {
        FFDVersion FFDVersion { get; }
        IRestResponse<AtolResponse> RegisterSell(ISellData sellData);
        IRestResponse<AtolResponse> RegisterSellRefund(ISellData sellData);
        IRestResponse<AtolResponse> GetReport(string uuid);
    }

    public class AtolClient : IAtolClient
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "dd.MM.yyyy HH:mm:ss",
        };

        private readonly ClientConfig config;
        private readonly ILogger logger;
        private readonly RestClient client;

        public AtolClient(ClientConfig config, ILogger logger)
        {
            this.config = config;
            this.logger = logger;
            client = new RestClient(Environment.GetEnvironmentVariable("ATOL_BASE_URL") ?? config.AtolBaseUrl);
        }

        public FFDVersion FFDVersion => config.FFDVersion;

        private string ApiPath => FFDVersion == FFDVersion.FFD_1_05 ? "possystem/v4" : "possystem/v5";

        public IRestResponse<AtolResponse> RegisterSell(ISellData sellData) => Send("sell", sellData);

        public IRestResponse<AtolResponse> RegisterSellRefund(ISellData sellData) => Send("sell_refund", sellData);

        public IRestResponse<AtolResponse> GetReport(string uuid) =>
            Execute(new RestRequest($"{ApiPath}/{config.GroupCode}/report/{uuid}", Method.GET));

        private IRestResponse<AtolResponse> Send(string operation, ISellData sellData)
        {
            var request = new RestRequest($"{ApiPath}/{config.GroupCode}/{operation}", Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(sellData, Settings), ParameterType.RequestBody);
            return Execute(request);
        }

        private IRestResponse<AtolResponse> Execute(IRestRequest request)
        {
            var tokenRequest = new RestRequest($"{ApiPath}/getToken", Method.POST);
            tokenRequest.AddParameter("application/json", JsonConvert.SerializeObject(new { login = config.Login, pass = config.Pwd }), ParameterType.RequestBody);
            var tokenResponse = client.Execute(tokenRequest);
            var token = tokenResponse.IsSuccessful ? JObject.Parse(tokenResponse.Content).Value<string>("token") : null;
            if (token == null)
            {
                logger.Warning("ATOL token request failed: {StatusCode} {Content}", tokenResponse.StatusCode, tokenResponse.Content);
                return ToAtolResponse(tokenResponse, null);
            }

            request.AddHeader("Token", token);
            var response = client.Execute(request);
            logger.Debug("ATOL {Resource}: {StatusCode} {Content}", request.Resource, response.StatusCode, response.Content);
            return ToAtolResponse(response, string.IsNullOrEmpty(response.Content) ? null : JsonConvert.DeserializeObject<AtolResponse>(response.Content, Settings));
        }

        private static IRestResponse<AtolResponse> ToAtolResponse(IRestResponse response, AtolResponse data) => new RestResponse<AtolResponse>
        {
            Content = response.Content,
            StatusCode = response.StatusCode,
            ResponseStatus = response.ResponseStatus,
            ErrorException = response.ErrorException,
            Data = data,
        };
    }
}
