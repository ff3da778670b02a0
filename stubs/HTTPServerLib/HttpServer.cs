// HTTPServerLib 的替身：用 System.Net.HttpListener 在 127.0.0.1 上提供网页服务。
// 只有程序调用到的成员：HttpServer、HttpRequest、HttpResponse、ILogger。
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace HTTPServerLib
{
    public interface ILogger
    {
        void Log(object message);
    }

    public class HttpRequest
    {
        /// <summary>
        /// 请求路径（已解码）
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// 请求体（UTF-8），没有时为 null
        /// </summary>
        public string Params { get; set; }
    }

    public class HttpResponse
    {
        private readonly HttpListenerResponse response;
        private byte[] content = new byte[0];

        public HttpResponse(HttpListenerResponse response)
        {
            this.response = response;
        }

        public string StatusCode { get; set; } = "200";
        public string Content_Type { get; set; }
        public string Content_Encoding { get; set; }
        public string Server { get; set; }

        public HttpResponse SetContent(string content, Encoding encoding)
        {
            return SetContent((encoding ?? Encoding.UTF8).GetBytes(content), encoding);
        }

        public HttpResponse SetContent(byte[] content, Encoding encoding)
        {
            this.content = content;
            return this;
        }

        /// <summary>
        /// 发送状态、响应头和内容，然后结束请求
        /// </summary>
        public void Send()
        {
            response.StatusCode = int.Parse(StatusCode);
            response.ContentType = Content_Encoding == null ? Content_Type : Content_Type + "; charset=" + Content_Encoding;
            if (Server != null)
            {
                response.Headers.Set("Server", Server);
            }
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }
    }

    public abstract class HttpServer
    {
        private HttpListener listener;

        public string ServerRoot { get; set; }
        public ILogger Logger { get; set; }

        /// <summary>
        /// 在 http://127.0.0.1:port/ 上开始监听，立即返回
        /// </summary>
        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(state => Handle(context));
            }
        }

        // 只有 Send 结束请求：OnPost 是 async void，会在这里返回之后才发送
        private void Handle(HttpListenerContext context)
        {
            try
            {
                HttpRequest request = new HttpRequest { URL = Uri.UnescapeDataString(context.Request.Url.AbsolutePath) };
                if (context.Request.HasEntityBody)
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        request.Params = reader.ReadToEnd();
                    }
                }
                HttpResponse response = new HttpResponse(context.Response);
                Logger?.Log(context.Request.HttpMethod + " " + request.URL);
                switch (context.Request.HttpMethod)
                {
                    case "GET":
                        OnGet(request, response);
                        break;
                    case "POST":
                        OnPost(request, response);
                        break;
                    default:
                        OnDefault(request, response);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger?.Log(ex);
            }
        }

        public virtual void OnGet(HttpRequest request, HttpResponse response)
        {
        }

        public virtual void OnPost(HttpRequest request, HttpResponse response)
        {
        }

        public virtual void OnDefault(HttpRequest request, HttpResponse response)
        {
        }

        protected string GetContentType(string ext)
        {
            switch (ext.ToLower())
            {
                case ".html":
                case ".htm":
                    return "text/html";
                case ".css":
                    return "text/css";
                case ".js":
                    return "application/javascript";
                case ".json":
                    return "application/json";
                case ".png":
                    return "image/png";
                case ".jpg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                case ".ico":
                    return "image/x-icon";
                case ".txt":
                    return "text/plain";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
