using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace General
{
    public static class Util
    {
        private static string URL_FAQ_API = ConfigurationManager.AppSettings["FaqApiUrl"] ?? "https://api.vendor.example/faq";

        /// <summary>
        /// The body of a FAQ API request.
        /// </summary>
        public class AwsApiGatewayRequest
        {
            public string JsonData { get; set; }
        }

        /// <summary>
        /// Posts a request to the FAQ API.
        /// </summary>
        public class ApiRequest
        {
            public AwsApiGatewayRequest AwsApiGatewayRequest { get; private set; }

            public ApiRequest(AwsApiGatewayRequest request)
            {
                AwsApiGatewayRequest = request ?? new AwsApiGatewayRequest();
            }

            /// <summary>
            /// Posts JsonData as application/json and returns the response; the arguments make the
            /// body when JsonData is empty.
            /// </summary>
            public WebResponse GetPostResponse(string product_name, string lang, string keyword)
            {
                if (string.IsNullOrEmpty(AwsApiGatewayRequest.JsonData))
                {
                    AwsApiGatewayRequest.JsonData = Newtonsoft.Json.JsonConvert.SerializeObject(new { product_name, lang, keyword });
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL_FAQ_API);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Proxy = null;

                byte[] body = Encoding.UTF8.GetBytes(AwsApiGatewayRequest.JsonData);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                return request.GetResponse();
            }
        }
    }
}
