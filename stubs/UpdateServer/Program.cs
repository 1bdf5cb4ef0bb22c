// Stand-in for the live update server and the FAQ API, which can't be had here. It answers
// from the small catalogue in data/catalogue.json:
//   POST form {dType, productName, code, lang} (Connect.QueryServer): the catalogue items of that
//     dType for the product or "common" as a JSON array, or "Empty result.".
//   POST JSON {product_name, lang, keyword} (Util.ApiRequest): the FAQ entries of that language
//     and product (or "common") whose title contains the keyword, or "false".
//   GET files/<name>: the file from data/, 404 when absent.
// Run: mono UpdateServer.exe http://127.0.0.1:PORT/
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UpdateServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_sPrefix;
        private readonly string m_sDataFolder;
        private readonly JObject m_catalogue;

        public Server(string prefix, string dataFolder)
        {
            m_sPrefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            m_sDataFolder = dataFolder;
            m_catalogue = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "catalogue.json")));
            m_listener.Prefixes.Add(m_sPrefix);
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');

            if (request.HttpMethod == "GET" && path.StartsWith("files/"))
            {
                string file = Path.Combine(m_sDataFolder, Path.GetFileName(Uri.UnescapeDataString(path.Substring(6))));
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                byte[] data = File.ReadAllBytes(file);
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                return;
            }

            if (request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 404;
                return;
            }

            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            string answer = (request.ContentType ?? "").StartsWith("application/json")
                ? AnswerFaq(JObject.Parse(body))
                : AnswerList(ParseForm(body));

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return form;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : "";
        }

        private static bool IsForProduct(JToken item, string product)
        {
            string itemProduct = item.Value<string>("product");
            return itemProduct == "common" || string.Equals(itemProduct, product, StringComparison.OrdinalIgnoreCase);
        }

        private string AnswerList(Dictionary<string, string> form)
        {
            if (!Regex.IsMatch(Field(form, "code"), "^[0-9a-fA-F]{32}$")) return "Empty result.";

            JArray result = new JArray(m_catalogue["items"]
                .Where(item => item.Value<string>("dType") == Field(form, "dType") && IsForProduct(item, Field(form, "productName")))
                .Select(item => new JObject(
                    new JProperty("Name", item["Name"]),
                    new JProperty("DisplayVersion", item["DisplayVersion"]),
                    new JProperty("Link", m_sPrefix + "files/" + Uri.EscapeDataString(item.Value<string>("File"))),
                    new JProperty("File", item["File"]),
                    new JProperty("Crc", item["Crc"]),
                    new JProperty("Size", item["Size"]))));

            return result.Count == 0 ? "Empty result." : result.ToString(Formatting.None);
        }

        private string AnswerFaq(JObject query)
        {
            string keyword = query.Value<string>("keyword") ?? "";

            JArray result = new JArray(m_catalogue["faq"]
                .Where(item => item.Value<string>("lang") == query.Value<string>("lang")
                               && IsForProduct(item, query.Value<string>("product_name"))
                               && item.Value<string>("title").Contains(keyword))
                .Select(item => new JObject(new JProperty("title", item["title"]), new JProperty("url", item["url"]))));

            return result.Count == 0 ? "false" : result.ToString(Formatting.None);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            using (Server server = new Server(prefix, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data")))
            {
                server.Start();
                Console.WriteLine("Update server stand-in listening on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
