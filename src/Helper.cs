/*
 * Builds the carrier's endpoint URLs from one server host and sends its API calls as POSTs whose
 * parameters sit in the query string. Request chains BuildUri, DownloadResponse and GetResult, so
 * callers get a parsed JObject that is known to contain ack. Verification checks the stored
 * credentials and opens the login window when they are incomplete.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;
using System.Collections.Specialized;
using System.Web;

namespace JSON.GTA.Logistics.BRADARIO
{
    public static class Helper
    {
        /// <summary>
        /// 服务器地址：环境变量BRADARIO_SERVER，未设置时为默认地址
        /// </summary>
        private static readonly string server = Environment.GetEnvironmentVariable("BRADARIO_SERVER") ?? "203.0.113.10";
        /// <summary>
        /// 获取账户验证的URL地址
        /// </summary>
        public static readonly string authAccountUrl = "http://" + server + ":8082/selectAuth.htm";
        /// <summary>
        /// 获取创建订单的URL地址
        /// </summary>
        public static readonly string orderUrl = "http://" + server + ":8082/createOrderApi.htm";
        /// <summary>
        /// 获取渠道的URL地址
        /// </summary>
        public static readonly string ChannelsUrl = "http://" + server + ":8082/getProductList.htm";
        /// <summary>
        /// 获取发货订单的URL地址
        /// </summary>
        public static readonly string PostOrderUrl = "http://" + server + ":8082/postOrderApi.htm";
        /// <summary>
        /// 获取打印标签URL地址
        /// </summary>
        public static readonly string printUrl = "http://" + server + "/order/FastRpt/PDF_NEW.aspx";
        /// <summary>
        /// 获取渠道标签类型URL地址
        /// </summary>
        public static readonly string PrintLabelTypeUrl = "http://" + server + ":8082/selectLabelType.htm";


        /// <summary>
        /// 返回json的解析
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        static public JObject GetResult(string datas)
        {
            // Throws if the reply is not a JSON object; a reply without ack is treated as an
            // unknown API error, which lets callers index ack without a null check.
            JObject jResult = JObject.Parse(datas);
            if (jResult["ack"] == null)
                throw new Exception(Lang.ApiUnknownExceptionMessage);
            return jResult;
        }
        /// <summary>
        /// 带参数请求URL地址并返回解析后的结果
        /// </summary>
        /// <param name="url">初始化URL</param>
        /// <param name="datas">添加需要的参数</param>
        /// <returns>JObject对象</returns>
        public static JObject Request(string url, NameValueCollection datas)
        {
            return GetResult(DownloadResponse(BuildUri(url, datas)));
        }
        /// <summary>
        /// 发送请求并返回string
        /// </summary>
        /// <param name="Uri"></param>
        /// <returns></returns>
        public static string DownloadResponse(string Uri)
        {
            string requestString = null;
            WebRequest req = WebRequest.Create(Uri);
            // No request body is written, so everything the server gets travels in the URL built
            // by BuildUri.
            req.Method = "Post";
            using (WebResponse res = req.GetResponse())
            {
                // Decodes with Encoding.Default, the platform default, rather than a charset taken
                // from the response.
                using (StreamReader stream = new StreamReader(res.GetResponseStream(), Encoding.Default))
                {
                    requestString = stream.ReadToEnd();
                }
            }
            return requestString;
        }
        /// <summary>
        /// 构建URL
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string BuildUri(string uri, NameValueCollection datas)
        {
            if (datas != null && datas.Count > 0)
            {
                StringBuilder uriBuilder = new StringBuilder(uri);
                for (int i = 0; i < datas.Count; i++)
                {
                    // The first pair is prefixed with ? and later ones with &, and keys and values
                    // are URL-encoded: username a b and password x give
                    // selectAuth.htm?username=a+b&password=x.
                    if (i == 0)
                        uriBuilder.Append("?");
                    else
                        uriBuilder.Append("&");
                    uriBuilder.AppendFormat("{0}={1}", HttpUtility.UrlEncode(datas.Keys[i]), HttpUtility.UrlEncode(datas[i]));

                }
                return uriBuilder.ToString();
            }
            else
                return uri;
        }

        public static bool Verification()
        {
            var cusIdAndToken = new CusIdAndToken();
            // Login saves four entries, and the user name at index 2 is the one this check needs;
            // a missing or shorter array means no completed login, so the login dialog decides the
            // result.
            if (cusIdAndToken.CusIdToken == null || cusIdAndToken.CusIdToken.Length < 3)
            {
                return LoginWindow.Login();
            }
            else
                return true;
        }
    }
}
