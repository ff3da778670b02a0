/*
 * These xUnit tests start the real AyoutServer the way Program.Main does, but in a fresh temporary
 * directory on a free loopback port, and drive it over HTTP. They cover static pages and 404s, the
 * code library built from SQLite rows, encryption round trips, generated request code,
 * JSON-to-class generation, and the HTTP request tool. Through IClassFixture, every test in
 * ServerTests shares one ServerFixture, so they share one server, one database, and YunApi's
 * static paths. Rows and files that one test writes stay visible to the others.
 */
using CyraRia.Manage;
using CyraRia.WebService;
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CyraRia.Tests
{
    /// <summary>
    /// 像程序启动时那样：临时目录里的 web 副本、建表、在空闲端口上启动 AyoutServer
    /// </summary>
    public class ServerFixture
    {
        public readonly string Url;
        public readonly HttpClient Client = new HttpClient();

        public ServerFixture()
        {
            // The "N" format gives 32 hex digits with no dashes, so each run gets its own folder.
            // Mdir is set before anything logs, because LogHelper fixes its file path from it on
            // first use.
            YunApi.Mdir = Path.Combine(Path.GetTempPath(), "CyraRia" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            YunApi.Mayout = YunApi.Mdir + "web" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(YunApi.Mayout);
            // Only the top-level files of the web folder are copied, not subfolders, so
            // CodeLibrary creates the code folder itself.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web")))
            {
                File.Copy(file, YunApi.Mayout + Path.GetFileName(file));
            }
            // This creates the tables that CodeLibrary later inserts rows into.
            new CodeManage().CreatTable();
            int port = FreePort();
            new AyoutServer { ServerRoot = YunApi.Mayout, Logger = new ConsoleLogger() }.Start(port);
            Url = "http://127.0.0.1:" + port + "/csharp";
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback port. HttpRequestTool also uses
        /// this to get an address where nothing is listening.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public Task<string> Get(string path)
        {
            return Client.GetStringAsync(Url + path);
        }

        /// <summary>
        /// The body is the object serialized to JSON by Newtonsoft. Unlike Get, where
        /// GetStringAsync throws on a non-success status, this returns the response text whatever
        /// the status.
        /// </summary>
        public async Task<string> Post(string path, object body)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(body);
            return await (await Client.PostAsync(Url + path, new StringContent(json, Encoding.UTF8))).Content.ReadAsStringAsync();
        }
    }

    public class ServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public ServerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task PagesAndFiles()
        {
            Assert.Contains("版本 1.0.0", await server.Get("/main.html"));
            // A file that is absent from the web folder must give 404.
            Assert.Equal(HttpStatusCode.NotFound, (await server.Client.GetAsync(server.Url + "/missing.html")).StatusCode);
            Assert.Contains("\"nav4_json.html\"", await server.Get("/"));
            // A request aimed at the database file must get 404 and not the file itself.
            Assert.Equal(HttpStatusCode.NotFound, (await server.Client.GetAsync(server.Url + "/.csharp./CyraRia.db")).StatusCode);
        }

        [Fact]
        public async Task CodeLibrary()
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + YunApi.Mdir + "CyraRia.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // The rows form a tree. Id 1 is a level-1 folder, and Ids 2 and 3 are level-2
                // entries with ParentId 1. Context holds Base64 of the UTF-8 code text.
                command.CommandText = "INSERT INTO CodeLi (Id, Level, ParentId, Title, Context) VALUES (1, 1, 0, '常用代码', ''), (2, 2, 1, '读文件', $a), (3, 2, 1, '写文件', $b)";
                command.Parameters.AddWithValue("$a", Convert.ToBase64String(Encoding.UTF8.GetBytes("File.ReadAllText(p);")));
                command.Parameters.AddWithValue("$b", Convert.ToBase64String(Encoding.UTF8.GetBytes("if (a < b && c) File.WriteAllText(p, s);")));
                command.ExecuteNonQuery();
            }
            Directory.CreateDirectory(YunApi.Mayout + "code");
            // The file is empty, so the code text that the last assertion finds must come from row
            // 3's decoded Context.
            File.WriteAllText(Path.Combine(YunApi.Mayout + "code", "3.html"), "");

            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            // Console output is captured only around the navigation request, to check that it
            // printed the query against CodeLi.
            Console.SetOut(console);
            string nav = await server.Get("/nav1_code.html");
            Console.SetOut(stdout);
            Assert.Contains("SELECT * FROM \"CodeLi\"", console.ToString());
            Assert.Contains(">常用代码</a>", nav);
            Assert.Contains(">读文件</a>", nav);
            // A row's link carries its Id and Title between "@" signs, here "@3@写文件".
            Assert.Contains("MIni.set_url_Get_data(\"@3@写文件\")", nav);
            Assert.Contains(">if (a < b && c) File.WriteAllText(p, s);<", await server.Get("/code/3.html"));
        }

        [Theory]
        [InlineData("DES_ECB编码")]
        [InlineData("AES_ECB编码")]
        [InlineData("AES_BASE64编码")]
        [InlineData("BASE64编码")]
        public async Task EncryptThenDecrypt(string type)
        {
            // Each mode must change the text, and must restore it when decrypted with the same key
            // and encoding.
            string secret = await server.Post("/encryp_rsa", new { req_text = "你好 CyraRia", req_encoding = "默认编码", req_encypt = type, en_pass = "k3y-pass" });
            Assert.NotEqual("你好 CyraRia", secret);
            Assert.Equal("你好 CyraRia", await server.Post("/decryp_rsa", new { req_text = secret, req_encoding = "默认编码", req_encypt = type, en_pass = "k3y-pass" }));
        }

        [Fact]
        public async Task EncryptMd5AndEmptyText()
        {
            // This is the standard MD5 test value for "abc", in lowercase hex; no en_pass is sent.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", await server.Post("/encryp_rsa", new { req_text = "abc", req_encoding = "默认编码", req_encypt = "MD5编码" }));
            // Empty text Base64-encodes to an empty string.
            Assert.Equal("", await server.Post("/encryp_rsa", new { req_text = "", req_encoding = "默认编码", req_encypt = "BASE64编码" }));
        }

        [Fact]
        public async Task RequestCode()
        {
            // req_head holds one header per line, separated by CRLF, with the name and value split
            // by ": ". A GET with no body must produce no Postdata line.
            string code = await server.Post("/generator/code", new { req_method = "GET", req_encoding = "默认编码", req_url = "http://127.0.0.1/api", req_cook = "sid=1", req_head = "Accept: text/html\r\nX-Token: abc" });
            Assert.Contains("URL = \"http://127.0.0.1/api\"", code);
            Assert.Contains("new HttpMethod(\"GET\")", code);
            Assert.Contains("item.Cookie = \"sid=1\";", code);
            Assert.Contains("item.Header.Add(\"X-Token\", \"abc\");", code);
            Assert.DoesNotContain("Postdata", code);
        }

        [Fact]
        public async Task JsonToCsharp()
        {
            string folder = Directory.CreateDirectory(YunApi.Mdir + "classes").FullName;
            var request = new { json_space = "Demo", json_class = "Person", req_type = "实体类", req_visibility = "public", json_path = folder, req_body = "{\"name\":\"a\",\"age\":3}" };
            // The class file is written to json_path under the class name, and the sample key
            // "name" becomes a string property Name.
            Assert.Equal("类 Person 生成成功", await server.Post("/Json", request));
            Assert.Contains("public string Name { get; set; }", File.ReadAllText(Path.Combine(folder, "Person.cs")));
            // An empty namespace is rejected with this message.
            Assert.Equal("命名空间不能为空", await server.Post("/Json", new { json_space = "", json_class = "Person", json_path = folder, req_body = "{}" }));
        }

        [Fact]
        public async Task HttpRequestTool()
        {
            // The empty path posts to Url itself, the request tool. Here the tool fetches this
            // server's own main.html, so it succeeds.
            Assert.StartsWith("{code:\"ok\"", await server.Post("", new { req_method = "GET", req_encoding = "默认编码", req_url = server.Url + "/main.html" }));
            string url = "http://127.0.0.1:" + ServerFixture.FreePort() + "/";
            // Nothing listens on the fresh free port, so the request fails and the reply reports
            // an error.
            Assert.StartsWith("{code:\"err\"", await server.Post("", new { req_method = "GET", req_encoding = "默认编码", req_url = url }));
            // The tool's activity is logged at info level through LogHelper, into the log file
            // under Mdir.
            Assert.Contains("INFO  - PostMake", File.ReadAllText(Path.Combine(YunApi.Mdir, "log", "CyraRia.log")));
        }
    }
}
