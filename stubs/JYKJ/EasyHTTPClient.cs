// JYKJ.EasyHTTPClient 的替身：HttpItem 用 System.Net.Http 发送请求，结果放在 HttpResult。
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace JYKJ.EasyHTTPClient
{
    public class HttpItem
    {
        public string URL { get; set; }
        public string Cookie { get; set; }
        public HttpMethod Method { get; set; } = HttpMethod.Get;
        public string Postdata { get; set; }
        public bool Allowautoredirect { get; set; } = true;
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public string ProxyIp { get; set; }
        public bool KeepAlive { get; set; }
        public Dictionary<string, string> Header { get; } = new Dictionary<string, string>();

        /// <summary>
        /// 发送请求并读取响应
        /// </summary>
        public async Task<HttpResult> GetHtml()
        {
            HttpClientHandler handler = new HttpClientHandler { AllowAutoRedirect = Allowautoredirect, UseCookies = false };
            if (!string.IsNullOrEmpty(ProxyIp))
            {
                handler.Proxy = new WebProxy(ProxyIp);
                handler.UseProxy = true;
            }
            using (HttpClient client = new HttpClient(handler))
            {
                HttpRequestMessage message = new HttpRequestMessage(Method, URL);
                if (Method != HttpMethod.Get && Postdata != null)
                {
                    message.Content = new ByteArrayContent(Encoding.GetBytes(Postdata));
                }
                if (!string.IsNullOrEmpty(Cookie))
                {
                    message.Headers.TryAddWithoutValidation("Cookie", Cookie);
                }
                message.Headers.ConnectionClose = !KeepAlive;
                foreach (KeyValuePair<string, string> item in Header)
                {
                    if (!message.Headers.TryAddWithoutValidation(item.Key, item.Value) && message.Content != null)
                    {
                        message.Content.Headers.TryAddWithoutValidation(item.Key, item.Value);
                    }
                }
                HttpResponseMessage response = await client.SendAsync(message);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                IEnumerable<string> cookies;
                return new HttpResult
                {
                    Header = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => h.Value),
                    IsSuccessStatusCode = response.IsSuccessStatusCode,
                    Html = Encoding.GetString(body),
                    Cookie = response.Headers.TryGetValues("Set-Cookie", out cookies) ? string.Join("; ", cookies) : null,
                    StatusDescription = response.ReasonPhrase,
                };
            }
        }
    }

    public class HttpResult
    {
        public Dictionary<string, IEnumerable<string>> Header { get; set; }
        public bool IsSuccessStatusCode { get; set; }
        public string Html { get; set; }
        public string Cookie { get; set; }
        public string StatusDescription { get; set; }
    }
}
