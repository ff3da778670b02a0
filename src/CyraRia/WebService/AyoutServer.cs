/*
 * Serves a small web front end: POST requests go to ServerHtml operations chosen by URL and return
 * JSON, while GET requests map the URL to a file under ServerRoot. HTML pages are passed through
 * SetDataToJson, which may replace the file's contents with an embedded resource template and fill
 * its placeholders. Directories that lack an index.html get a generated listing from SetDirsJson
 * and getAllDirs. Every handler fills in the response fields and then calls Send itself.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using HTTPServerLib;
using System.IO;
using log4net;
using CyraRia.Manage;
using CyraRia.Properties;

namespace CyraRia.WebService
{
    public class AyoutServer : HttpServer
    {
        #region ---------- override ----------
        public override async void OnPost(HttpRequest request, HttpResponse response)
        {
            var _json = request.Params ?? "";
            // An empty POST to "/" is only logged and still goes through PostApi, which returns an
            // empty body for it.
            if (request.URL == "/")
            {
                Console.WriteLine("接收到一个空的POST请求！");
            }
            var _content = await PostApi(request.URL, _json);
            response.SetContent(_content, null);
            response.Content_Encoding = "UTF-8";
            response.StatusCode = "200";
            response.Content_Type = "application/json";
            response.Server = "RenvoVik";
            response.Send();
        }

        /// <summary>
        /// Matches the URL exactly against five routes, so a different case or a trailing slash
        /// falls through and the result is an empty string sent with status 200.
        /// </summary>
        private async Task<string> PostApi(string p_url, string _json) {
            string _result = string.Empty;
            if (p_url == "/csharp")
            {
                _result = await ServerHtml.PostMake(_json);
            }
            else if (p_url == "/csharp/Json")
            {
                _result = ServerHtml.MakeJson(_json);
            }
            else if (p_url == "/csharp/generator/code")
            {
                _result = ServerHtml.MakeCsharp(_json);
            }
            else if (p_url == "/csharp/encryp_rsa")
            {
                _result = ServerHtml.AllEncrypt(_json);
            }
            else if (p_url == "/csharp/decryp_rsa")
            {
                _result = ServerHtml.AllDecrypt(_json);
            }
            return _result;
        }

        public override void OnGet(HttpRequest request, HttpResponse response)
        {
            var url = request.URL;
            // Maps the URL to a relative path, e.g. "/csharp/code/12.html" becomes "code\12.html"
            // on Windows. Replace removes every "csharp" in the path, not just the leading one,
            // and TrimStart keeps Path.Combine from treating the result as rooted.
            url = url.Replace('/', Path.DirectorySeparatorChar).Replace("csharp", "").TrimStart(Path.DirectorySeparatorChar);
            // GetFullPath resolves any ".." segments before the root check below, so the check
            // compares the real target.
            var _FilePath = Path.GetFullPath(Path.Combine(ServerRoot, url));
            var _ext = Path.GetExtension(_FilePath);
            var _root = Path.GetFullPath(ServerRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            // Both sides end with a separator, so a request for ServerRoot itself matches, and a
            // sibling folder whose name merely starts with the root name does not.
            if (!(_FilePath + Path.DirectorySeparatorChar).StartsWith(_root))
            {//不在网站目录内
                response.SetContent("文件不存在", null);
                response.StatusCode = "404";
                response.Content_Type = "text/html";
            }
            else if (_ext != "")
            {//文件
                response = ServeFile(response, _FilePath);
            }
            else if (Directory.Exists(_FilePath) && !File.Exists(Path.Combine(_FilePath, "index.html")))
            {//如果访问的是一个目录
                _FilePath = Path.Combine(ServerRoot, _FilePath);
                var _html = SetDirsJson(_FilePath, url);
                response = response.SetContent(_html, Encoding.UTF8);
                response.Content_Type = "text/html";
            }
            else
            {
                // A path with no extension that is not a listable directory falls back to its
                // index.html. Content_Type is forced to text/html afterwards, so it also applies
                // to ServeFile's 404 reply.
                _FilePath = Path.Combine(_FilePath, "index.html");
                response = ServeFile(response, _FilePath);
                response.Content_Type = "text/html";
            }
            response.Send();
        }
        
        public override void OnDefault(HttpRequest request, HttpResponse response)
        {

        }
        #endregion

        #region ---------- 成员方法 ----------

        /// <summary>
        /// Returns a 404 reply with Server set to "404 NotFound" if the file is missing. Otherwise
        /// it sends the raw bytes, except .html and .htm files, which are decoded as UTF-8 and run
        /// through SetDataToJson first.
        /// </summary>
        private HttpResponse ServeFile(HttpResponse response, string filePath)
        {
            var _ext = Path.GetExtension(filePath);
            var _contentType = GetContentType(_ext);
            if (!File.Exists(filePath))
            {
                response.SetContent("文件不存在", null);
                response.StatusCode = "404";
                response.Content_Type = "text/html";
                response.Server = "404 NotFound";
                return response;
            }

            var bufftemp = File.ReadAllBytes(filePath);
            if (_ext == ".html" || _ext == ".htm")
            {//生成模板网页
                // The path is lowercased so that SetDataToJson's key and ".html" matching do not
                // depend on letter case.
                var _lowerPath = filePath.ToLower();
                var str = Encoding.UTF8.GetString(bufftemp);
                str = SetDataToJson(_lowerPath, str);
                response.SetContent(Encoding.UTF8.GetBytes(str), null);
            }
            else
            {
                response.SetContent(bufftemp, null);
            }
            response.StatusCode = "200";
            response.Content_Type = _contentType;
            response.Server = "RenvoVik";
            return response;
        }

        /// <summary>
        /// Builds a comma-led list of quoted names, e.g. `,"..","code"`, and returns "" for an
        /// empty array. It strips ServerRoot.Length characters from each path, so with ServerRoot
        /// "C:\site\" the path "C:\site\code" becomes "code". The ".." entry is left as it is.
        /// </summary>
        private string getAllDirs(string[] arry) {
            string _end = string.Empty;
            string n = string.Empty;
            var _i = ServerRoot.Length;

            foreach (var item in arry)
            {
                n = item.StartsWith("..") ? item : item.Substring(_i).TrimEnd('\\');
                _end += string.Format(",\"{0}\"",n);
            }
            return _end;
        }

        private string SetDirsJson(string p_dir, string p_url)
        {
            string[] _filePath;
            // A URL shorter than two characters is the site root, so no ".." parent entry is
            // offered.
            if (p_url.Length < 2)
            {
                _filePath = new string[0];
            }
            else
            {
                _filePath = new string[] { ".." };
            }
            _filePath = _filePath.Concat(Directory.GetDirectories(p_dir)).ToArray();
            var _dirs = getAllDirs(_filePath);
            var _files = getAllDirs(Directory.GetFiles(p_dir));

            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("<h3>{0}</h3>", p_dir));
            sb.Append(string.Format("<p>{0}</p><p>{1}</p><p>{2}</p>", p_url, _files, _dirs));
            return sb.ToString();
        }

        private string SetDataToJson(string p_path, string p_html) {
            var _end = "";

            try
            {
                string _key = string.Empty;
                var _dir = Path.GetDirectoryName(p_path);
                // Any page inside a folder named "code" uses the code template; other pages are
                // keyed by file name.
                if (_dir.EndsWith(Path.DirectorySeparatorChar + "code"))
                {
                    _key = "code";
                }
                else
                {
                    _key = Path.GetFileNameWithoutExtension(p_path).ToLower();
                }

                string _html = string.Empty;
                if (_key == "main")
                {
                    _html = Resources.main;
                    _html = _html.Replace("{version}", YunApi.localVersion);
                    _html = _html.Replace("{rsa_public}", "").Replace("{rsauuid}", "");
                }
                else if (_key == "nav1_code")
                {
                    CodeManage codeManage = new CodeManage();
                    string csharpGroupStr = codeManage.GetGroupHmtl();
                    _html = Resources.nav1_code.Replace("{group}", csharpGroupStr).Replace("{navi_index}", YunApi.Navi_index);
                }
                else if (_key == "code")
                {
                    // The file name is the code ID, e.g. "12.html" gives 12. A name that is not a
                    // number makes int.Parse throw, and the catch below then serves the file as it
                    // is.
                    int _id = int.Parse(Path.GetFileName(p_path).ToLower().Replace(".html", ""));
                    Console.WriteLine("代码ID：" + _id.ToString());
                    _html = Resources.code;
                    CodeManage codeManage = new CodeManage();
                    string csharpListStr = codeManage.GetCsharpCode(_id);
                    _html = _html.Replace("{code}", csharpListStr);
                }
                else if (_key == "nav2_make")
                {
                    _html = Resources.nav2_make;
                }
                else if (_key == "nav3_encryp")
                {
                    _html = Resources.nav3_encryp;
                }
                else if (_key == "nav4_json")
                {
                    _html = Resources.nav4_json;
                }
                else
                {
                    // Only pages without a known key keep their own file contents; for the other
                    // keys the embedded resource replaces the file entirely.
                    _html = p_html;
                }

                _end = _html;
            }
            catch (Exception ex)
            {
                // Any failure while building a template is logged and the unmodified file HTML is
                // returned, so the page still loads.
                Console.WriteLine(ex.Message);
                ex.LogRecord();
                _end = p_html;
            }
            return _end;
        }
        #endregion
    }
}
