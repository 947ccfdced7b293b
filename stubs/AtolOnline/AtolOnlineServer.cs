// Stand-in for the ATOL Online server, which can't be had here: an HttpListener on 127.0.0.1 at the
// caller's port, accepting one login, password and group code. It gives tokens, registers sell and
// sell_refund receipts that pass its checks, and answers a registered check's report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AtolOnline
{
    /// <summary>
    /// Serves requests one at a time on a background thread and routes each one by URL path.
    /// getToken checks the login and password and issues a token. Longer paths need a known Token
    /// header and the matching group code. A sell or sell_refund body is refused on a repeated
    /// external_id, or when Check finds no items, item or payment sums that differ from the total,
    /// or no company INN. Otherwise the body is recorded in Received and a done report is stored at
    /// once, so a report request made straight after registration already succeeds. All state lives
    /// in memory.
    /// </summary>
    public sealed class AtolOnlineServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string login, password, groupCode;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly HashSet<string> externalIds = new HashSet<string>();
        private readonly Dictionary<string, JObject> reports = new Dictionary<string, JObject>();
        private readonly string fnNumber = "99990789" + new Random().Next(10000000, 99999999);
        private long documentNumber;

        public AtolOnlineServer(int port, string login, string password, string groupCode)
        {
            this.login = login;
            this.password = password;
            this.groupCode = groupCode;
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        /// <summary>Each receipt taken, with its API version and operation, as v4/sell or v5/sell_refund.</summary>
        public List<(string Operation, JObject Receipt)> Received { get; } = new List<(string, JObject)>();

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                int status;
                var answer = Answer(context.Request, body, out status);
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private object Answer(HttpListenerRequest request, string body, out int status)
        {
            status = 200;
            var path = request.Url.AbsolutePath.Trim('/').Split('/'); // possystem/v4/getToken or possystem/v4/<group>/<operation>[/<uuid>]
            if (path.Length == 3 && path[2] == "getToken")
            {
                var credentials = JObject.Parse(body);
                if ((string)credentials["login"] != login || (string)credentials["pass"] != password)
                    return Error(out status, 401, 12, "Неверный логин или пароль");
                var token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return new { error = (object)null, token, timestamp = Now };
            }

            if (path.Length < 4)
                return Error(out status, 404, 2, "Неизвестный запрос");
            if (!tokens.Contains(request.Headers["Token"] ?? ""))
                return Error(out status, 401, 10, "Передан некорректный токен");
            if (path[2] != groupCode)
                return Error(out status, 400, 20, "Передан некорректный код группы");

            if (path[3] == "report" && path.Length == 5)
            {
                return reports.TryGetValue(path[4], out var payload)
                    ? (object)new { uuid = path[4], status = "done", error = (object)null, payload, timestamp = Now }
                    : Error(out status, 404, 34, "Нет информации о чеке, попробуйте позднее");
            }

            if (path[3] != "sell" && path[3] != "sell_refund")
                return Error(out status, 404, 2, "Неизвестная операция");

            var sell = JObject.Parse(body);
            var externalId = (string)sell["external_id"];
            if (externalIds.Contains(externalId))
                return Error(out status, 409, 33, $"Документ с external_id {externalId} уже существует");
            var failure = Check(sell["receipt"] as JObject);
            if (failure != null)
                return Error(out status, 400, 32, failure);

            externalIds.Add(externalId);
            Received.Add(($"{path[1]}/{path[3]}", sell));
            var uuid = Guid.NewGuid().ToString();
            reports[uuid] = new JObject
            {
                ["total"] = sell["receipt"]["total"],
                ["fn_number"] = fnNumber,
                ["fiscal_document_number"] = ++documentNumber,
                ["fiscal_document_attribute"] = (uint)uuid.GetHashCode(),
                ["receipt_datetime"] = Now,
            };
            return new { uuid, status = "wait", error = (object)null, timestamp = Now };
        }

        private static string Check(JObject receipt)
        {
            var items = receipt?["items"]?.ToObject<List<JObject>>();
            if (items == null || items.Count == 0)
                return "В чеке нет позиций";
            var total = (decimal?)receipt["total"] ?? 0;
            if (items.Sum(item => (decimal?)item["sum"] ?? 0) != total)
                return "Сумма чека не равна сумме позиций";
            if ((receipt["payments"]?.ToObject<List<JObject>>() ?? new List<JObject>()).Sum(p => (decimal?)p["sum"] ?? 0) != total)
                return "Сумма оплат не равна сумме чека";
            if (string.IsNullOrEmpty((string)receipt["company"]?["inn"]))
                return "Не указан ИНН организации";
            return null;
        }

        private static object Error(out int status, int httpStatus, int code, string text)
        {
            status = httpStatus;
            return new { error = new { code, text, type = "system" }, timestamp = Now };
        }

        private static string Now => DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

        public void Dispose()
        {
            listener.Close();
        }
    }
}
