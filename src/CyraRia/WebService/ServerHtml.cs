/*
 * Provides the web-service actions behind a request-testing tool. PostMake turns a JSON request
 * description into an HttpItem, sends it, writes the body or error text to a numbered log file and
 * opens that file, then returns a short status string. MakeCsharp turns the same request
 * description into C# source text that builds and sends an equivalent HttpItem. Both use
 * ParseHeaders, which treats a few header names (proxy, connection) as settings rather than
 * headers. MakeJson generates C# class files from example JSON, and AllEncrypt/AllDecrypt dispatch
 * on an option label to CryptHelper routines; each action takes a JSON string and returns a
 * string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using CyraRia.JsonModels;
using JYKJ.EasyHTTPClient;
using JYKJ.CryptHelp;
using Newtonsoft.Json;
using JYKJ;
using CyraRia;
using System.IO;
using System.Net.Http;
using JYKJ.StringHelp;
using System.Linq;
using System.Threading.Tasks;
using Xamasoft.JsonClassGenerator;

namespace CyraRia.WebService
{
    /// <summary>
    /// 服务器网页类
    /// </summary>
    public static class ServerHtml
    {
        // 日志文件序号
        private static int nLogIndex = 0;

        /// <summary>
        /// 异步请求处理提交
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static async Task<string> PostMake(string strJson)
        {
            // The log number is claimed before any parsing, so a call that returns early on null
            // input still uses up an index.
            LogHelper.WriteLog("PostMake");
            // 输出日志目录
            string strPath = YunApi.Mdir + @"debug\";
            if (!Directory.Exists(strPath))
                Directory.CreateDirectory(strPath);
            string strErrorPath = strPath + "error" + ServerHtml.nLogIndex + ".log";
            ServerHtml.nLogIndex++;

            // Every outcome ends here: empty for unparsable input, a status string after a
            // request, or the "err" string when any step throws.
            string strValue = string.Empty;
            try
            {
                
                // 请求信息序列化一个实体类
                MakeCsharpJson makeCsharpJson = JsonConvert.DeserializeObject<MakeCsharpJson>(strJson);
                if (makeCsharpJson == null)
                {
                    strValue = "";
                    return strValue;
                }
                // 输出实体类Json日志
                string strLog = JsonConvert.SerializeObject(makeCsharpJson);

                // Json日志目录
                string strJsonPath = YunApi.Mayout + @"json.log";
                // The path ending in json.log is used as a directory, and the log file is written
                // inside it, replacing the previous request's log each time.
                if (!Directory.Exists(strJsonPath))
                    Directory.CreateDirectory(strJsonPath);
                // 输出日志
                File.WriteAllText(strJsonPath + @"\\json.log", strLog);


                // 请求类型(可取值：post, get, put, delete)
                HttpMethod httpMethod = new HttpMethod(makeCsharpJson.ReqMethod);

                // 是否重定向
                bool bRedirect = true;
                // Any non-empty Redirect value turns automatic redirect following off; only an
                // empty or null value leaves it on.
                if (!string.IsNullOrEmpty(makeCsharpJson.Redirect))
                {
                    bRedirect = false;
                }

                // 请求体编码
                Encoding encodType = null;
                // The default-encoding option maps to UTF-8; any other value must be a name
                // Encoding.GetEncoding accepts, otherwise it throws and the catch block returns
                // the "err" string.
                if (makeCsharpJson.ReqEncoding != "默认编码")
                {
                    encodType = Encoding.GetEncoding(makeCsharpJson.ReqEncoding);
                }
                else
                {
                    encodType = Encoding.UTF8;
                }

                // 请求信息
                HttpItem httpItem = new HttpItem
                {
                    // 请求URL
                    URL = makeCsharpJson.ReqUrl,
                    // Cookie
                    Cookie = makeCsharpJson.ReqCook,
                    // 请求类型
                    Method = httpMethod,
                    // 提交POST数据
                    Postdata = makeCsharpJson.ReqBody,
                    // 是否启用302
                    Allowautoredirect = bRedirect,
                    // 请求编码
                    Encoding = encodType,
                };

                // 处理请求头
                if (!string.IsNullOrEmpty(makeCsharpJson.ReqHead))
                {
                    // A repeated header name makes the dictionary Add inside ParseHeaders throw,
                    // which ends this call in the catch block.
                    Dictionary<string, string> headres = ParseHeaders(makeCsharpJson.ReqHead);
                    foreach (KeyValuePair<string, string> item in headres)
                    {
                        // A "proxy" pseudo-header sets the proxy address instead of being sent;
                        // its value keeps any port after the first colon, since only the key is
                        // split off.
                        if (item.Key.ToLower() == "proxy")
                        {
                            httpItem.ProxyIp = item.Value;
                            continue;
                        }
                        // Connection is never sent as a header; only the value keep-alive (any
                        // case) changes anything, and any other value is dropped.
                        if (item.Key.ToLower() == "connection")
                        {
                            if (item.Value.ToLower() == "keep-alive")
                            {
                                httpItem.KeepAlive = true;
                            }
                            continue;
                        }
                        httpItem.Header.Add(item.Key, item.Value);
                    }
                }
                // 请求获取服务器信息
                HttpResult httpResult = await httpItem.GetHtml();
                string head = string.Empty;
                string cookie = string.Empty;
                string html = string.Empty;
                StringBuilder headress = new StringBuilder();

                // 处理获取服务器响应的请求头
                if (httpResult.Header != null)
                {

                    // Each response header becomes key":"values", with multiple values joined with
                    // no separator; for example Content-Type text/html yields
                    // Content-Type":"text/html", and every entry ends with a comma.
                    var allkeys = httpResult.Header.ToList();
                    foreach (var item in allkeys)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        var list_value = item.Value;
                        foreach (var string_value in list_value)
                        {
                            stringBuilder.Append(string_value);
                        }
                        headress.Append(item.Key + @""":""" + stringBuilder.ToString() + @""",");
                    }


                    Console.WriteLine(headress.ToString());
                }

                // 响应头Base64
                string str_size = string.Empty;
                // The collected header text is Base64 encoded so its quotes and commas cannot
                // break the hand-built status string; with no headers, size stays empty.
                if (headress.Length > 0)
                {
                    str_size = Convert.ToBase64String(Encoding.UTF8.GetBytes(headress.ToString()));
                }

                // On success the response body is the text written to the numbered log and opened,
                // so the caller sees only the status string, not the body.
                if (httpResult.IsSuccessStatusCode)
                {
                    // 写入文本
                    File.WriteAllText(strErrorPath, httpResult.Html);
                    ServerHtml.OpenFile(strErrorPath);
                    // 响应Cookie Base64
                    if (httpResult.Cookie != null)
                    {
                        cookie = Convert.ToBase64String(Encoding.UTF8.GetBytes(httpResult.Cookie));
                    }
                    // 请求返回参数
                    html = @"{code:""ok"" ,msg:""status:200" + head + ", cookie: " + cookie + ", size:" + str_size + @"""}";
                }
                else
                {
                    // 写入文本
                    if (httpResult.StatusDescription != "")
                    {
                        File.WriteAllText(strErrorPath, httpResult.StatusDescription);
                        ServerHtml.OpenFile(strErrorPath);
                    }
                    // 请求返回参数
                    html = @"{code:""no"" ,msg:""status:" + head + ", cookie:" + httpResult.Cookie + ", size:" + str_size + @"""}";
                }
                strValue = html;

            }
            catch (Exception ex)
            {
                // 错误信息响应
                Console.WriteLine(ex.Message);
                // The exception message goes to the console, the error log, and the numbered file,
                // which is then opened for the user.
                LogHelper.WriteError(ex.Message);
                File.WriteAllText(strErrorPath, ex.Message);
                ServerHtml.OpenFile(strErrorPath);
                strValue = @"{code:""err"", msg: ""操作失败"" }";
            }

            return strValue;
        }

        /// <summary>
        /// 打开日志文件
        /// </summary>
        /// <param name="strFile"></param>
        private static void OpenFile(string strFile)
        {
            // Opening is best-effort: any failure to start a process is logged and swallowed so
            // the calling action still returns its result.
            try
            {
                string strEditor = YunApi.Mdir + @"editor\editor.exe";
                if (File.Exists(strEditor))
                {
                    // The editor shipped under the program folder is preferred; the path is quoted
                    // so file paths with spaces stay one argument.
                    Process.Start(strEditor, "\"" + strFile + "\"");
                }
                else
                {
                    // Without the editor, the log path itself is started, relying on the shell's
                    // default program for .log files.
                    Process.Start(strFile);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(ex.Message);
                Console.WriteLine(ex.Message);
            }
        }

        // 自动生成Csharp请求代码
        public static string MakeCsharp(string strJson)
        {
            StringBuilder stringBuilder = new StringBuilder();
            MakeCsharpJson makeCsharpJson = JsonConvert.DeserializeObject<MakeCsharpJson>(strJson);
            if (makeCsharpJson == null)
            {
                return "";
            }

            string strLog = JsonConvert.SerializeObject(makeCsharpJson);

            // As in PostMake, csharp.log is a directory and the request description is written to
            // a file of the same name inside it.
            string strCsharpPath = YunApi.Mayout + @"csharp.log";
            if (!Directory.Exists(strCsharpPath))
                Directory.CreateDirectory(strCsharpPath);

            File.WriteAllText(strCsharpPath + @"\\csharp.log", strLog);

            if (string.IsNullOrEmpty(makeCsharpJson.ReqMethod))
            {
                Console.WriteLine("请求方式不能为空");
                return "";
            }

            // 请求类型
            string reqMethod = "HttpMethod('" + makeCsharpJson.ReqMethod;

            // 是否重定向
            bool bRedirect = true;
            if (!string.IsNullOrEmpty(makeCsharpJson.Redirect))
            {
                bRedirect = false;
            }

            // 请求编码
            string strEncoding = "";
            if (makeCsharpJson.ReqEncoding != "默认编码")
            {
                strEncoding = "Encoding.GetEncoding('" + makeCsharpJson.ReqEncoding + "')";
            }
            else
            {
                strEncoding = "Encoding.UTF8";
            }

            // 创建请求实体
            string strItem = @"HttpItem item = new HttpItem()
{
    URL = '{url}',
    Method = {method}'),
    Allowautoredirect = {redirect},
    Encoding = {encoding}
};"
                .Replace("{url}", makeCsharpJson.ReqUrl)
                .Replace("{method}", "new " + reqMethod)
                .Replace("{redirect}", bRedirect.ToString().ToLower())
                .Replace("{encoding}", strEncoding)
                .Replace("'", "\"");

            // For example, a GET to an address with the default encoding produces URL =
            // "<address>", Method = new HttpMethod("GET"), Allowautoredirect = true, Encoding =
            // Encoding.UTF8.
            stringBuilder.Append(strItem + Environment.NewLine);

            // Cookie
            if (!string.IsNullOrEmpty(makeCsharpJson.ReqCook))
            {
                stringBuilder.Append("item.Cookie = \"" + makeCsharpJson.ReqCook + "\";\r\n");
            }

            // Post数据
            if (!makeCsharpJson.ReqMethod.Equals("GET"))
            {
                // Double quotes in the body are backslash-escaped so the emitted string literal
                // stays closed.
                stringBuilder.Append("item.Postdata = \"" + (makeCsharpJson.ReqBody ?? string.Empty).Replace("\"", "\\\"") + "\";\r\n");
            }

            // 请求头
            if (!string.IsNullOrEmpty(makeCsharpJson.ReqHead))
            {
                // Headers map to the same settings PostMake uses, except that user-agent becomes a
                // UserAgent assignment here, whereas PostMake adds it as an ordinary header.
                Dictionary<string, string> headers = ParseHeaders(makeCsharpJson.ReqHead);
                foreach (KeyValuePair<string, string> item in headers)
                {
                    if (item.Key.ToLower() == "proxy")
                    {
                        stringBuilder.Append("item.ProxyIp = \"" + item.Value + "\";\r\n");
                    }
                    else if (item.Key.ToLower() == "connection")
                    {
                        if (item.Value.ToLower() == "keep-alive")
                        {
                            stringBuilder.Append("item.KeepAlive = true;\r\n");
                        }
                    }
                    else if (item.Key.ToLower() == "user-agent")
                    {
                        stringBuilder.Append("item.UserAgent = \"" + item.Value + "\";\r\n");
                    }
                    else
                    {
                        stringBuilder.Append("item.Header.Add(\"" + item.Key + "\", \"" + item.Value + "\");\r\n");
                    }
                }
            }

            // The generated code awaits GetHtml, so it must be placed inside an async method to
            // compile.
            stringBuilder.Append("var result = await item.GetHtml();" + Environment.NewLine);
            stringBuilder.Append("if (result.IsSuccessStatusCode)" + Environment.NewLine);
            stringBuilder.Append("    Console.WriteLine(result.Html);" + Environment.NewLine);
            stringBuilder.Append("else Console.WriteLine(\"错误信息: \" + result.StatusDescription);" + Environment.NewLine);

            Console.WriteLine(stringBuilder.ToString());

            return stringBuilder.ToString();
        }

        /// <summary>
        /// 请求头
        /// </summary>
        /// <param name="strHead"></param>
        /// <returns></returns>
        static Dictionary<string, string> ParseHeaders(string strHead)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            string[] hearder_split = strHead.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in hearder_split)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    if (item.Contains(":"))
                    {
                        string left = JYKJ.StringHelp.StringHelper.GetLeft(item, ":", true);

                        // The value is the text after the key and its colon, trimmed, so extra
                        // colons in the value (such as a port) are kept.
                        string right = JYKJ.StringHelp.StringHelper.GetRight(item, left + ":", true);

                        headers.Add(left, right.Trim());
                    }

                }
            }

            return headers;
        }

        // 自动生成Json类
        public static string MakeJson(string strJson)
        {
            string strReq = "";

            try
            {
                JsonToCsharp jsonToCsharp = JsonConvert.DeserializeObject<JsonToCsharp>(strJson);
               

                if (jsonToCsharp == null)
                {
                    return "参数错误";
                }

                if (string.IsNullOrEmpty(jsonToCsharp.JsonSpace))
                {
                    return "命名空间不能为空";
                }

                if (string.IsNullOrEmpty(jsonToCsharp.JsonPath))
                {
                    return "路径不能为空";
                }

                // The target folder must already exist; it is not created, unlike the log folder
                // below.
                if (!Directory.Exists(jsonToCsharp.JsonPath))
                {
                    return "路径不存在";
                }

                // 序列化为Json字符串
                string text = JsonConvert.SerializeObject(jsonToCsharp);

                // 输出目录
                string output_path = YunApi.Mayout + "json.log";
                // json.log is again used as a directory, and the log file inside it is the same
                // one PostMake writes, so each action overwrites the other's log.
                if (!Directory.Exists(output_path))
                    Directory.CreateDirectory(output_path);

                string strErrorPath = output_path + @"\\json.log";

                // 请求信息写入日志
                File.WriteAllText(strErrorPath, text);

                JsonClassGenerator jsonClassGenerator = new JsonClassGenerator();
                // 示例Json
                jsonClassGenerator.Example = jsonToCsharp.ReqBody;
                // 字段修饰符
                if (jsonToCsharp.ReqVisibility == "internal")
                {
                    jsonClassGenerator.InternalVisibility = true;
                }
                // 生成CSharp
                jsonClassGenerator.CodeWriter = new Xamasoft.JsonClassGenerator.CodeWriters.CSharpCodeWriter();
                // 不启用显式反序列化
                jsonClassGenerator.ExplicitDeserialization = false;
                // 命名空间
                jsonClassGenerator.Namespace = jsonToCsharp.JsonSpace;
                // 不启用HelperClass
                jsonClassGenerator.NoHelperClass = false;
                // 输出目录
                jsonClassGenerator.TargetFolder = jsonToCsharp.JsonPath;
                // 使用自动属性
                if (jsonToCsharp.ReqType != "Json对象")
                {
                    jsonClassGenerator.UseProperties = true;
                }
                // 主类类名
                jsonClassGenerator.MainClass = jsonToCsharp.JsonClass;
                // 启用帕斯卡大小写命名方式
                jsonClassGenerator.UsePascalCase = true;
                // 不使用嵌套类
                jsonClassGenerator.UseNestedClasses = false;
                // 不使用ApplyObfuscationAttributes
                jsonClassGenerator.ApplyObfuscationAttributes = false;
                // 不生成单个文件
                jsonClassGenerator.SingleFile = false;
                // 示例Json不写入文档
                jsonClassGenerator.ExamplesInDocumentation = false;
                // 生成类文件
                jsonClassGenerator.GenerateClasses();

                // Success is judged only by the presence of <MainClass>.cs in the target folder; a
                // file left from an earlier run also counts as success.
                if (File.Exists(Path.Combine(jsonToCsharp.JsonPath, jsonToCsharp.JsonClass + ".cs")))
                {
                    strReq = "类 " + jsonToCsharp.JsonClass + " 生成成功";
                }
                else
                {
                    strReq = "生成失败";
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteError("生成Json类失败：" + ex.Message);
                Console.WriteLine(ex.Message);

                strReq = ex.Message;
            }

            return strReq;
        }

        /// <summary>
        /// 加密处理
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static string AllEncrypt(string strJson)
        {
            string strReq = string.Empty;

            try
            {
                EncryptModel encryptModel = JsonConvert.DeserializeObject<EncryptModel>(strJson);

                if (encryptModel == null)
                    return "";

                if (string.IsNullOrEmpty(encryptModel.ReqText))
                    return "";

                if (string.IsNullOrEmpty(encryptModel.ReqEncypt))
                    return "";

                if (string.IsNullOrEmpty(encryptModel.ReqEncoding))
                    return "";

                Encoding encoding = null;

                if (encryptModel.ReqEncoding != "默认编码")
                {
                    encoding = Encoding.GetEncoding(encryptModel.ReqEncoding);
                }
                else
                {
                    encoding = Encoding.UTF8;
                }

                switch (encryptModel.ReqEncypt)
                {
                    case "DES_ECB编码":
                        // DES works on the text and key directly with ECB and PKCS7 padding, so
                        // the selected encoding is not used; the raw cipher bytes are then Base64
                        // encoded.
                        byte[] bytes = CryptHelper.DesEncrypt(encryptModel.ReqText, encryptModel.EnPass, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7);

                        strReq = Convert.ToBase64String(bytes);
                        break;
                    case "AES_ECB编码":
                        strReq = CryptHelper.AESEncrypt(encryptModel.ReqText, encryptModel.EnPass, encoding);

                        break;

                    case "AES_BASE64编码":
                        strReq = CryptHelper.StringEncrypt(encryptModel.ReqText, encryptModel.EnPass, encoding);
                        break;   
                    
                    case "BASE64编码":
                        strReq = CryptHelper.Base64Encrypt(encryptModel.ReqText, encoding);
                        break;   

                    case "MD5编码":

                        // The text is hashed with the selected encoding, so the same text gives
                        // different digests under UTF-8 and GBK.
                        strReq = CryptHelper.MD5(encoding.GetBytes(encryptModel.ReqText));
                        
                        break;

                    default:
                        strReq = "不支持的类型：" + encryptModel.ReqEncypt;
                        break;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                strReq = ex.Message;
            }

            return strReq;
        }

        /// <summary>
        /// 解密处理
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static string AllDecrypt(string strJson)
        {
            string strReq = string.Empty;

            try
            {
                EncryptModel encryptModel = JsonConvert.DeserializeObject<EncryptModel>(strJson);

                if (encryptModel == null)
                    return "";

                if (string.IsNullOrEmpty(encryptModel.ReqText))
                    return "";

                if (string.IsNullOrEmpty(encryptModel.ReqEncypt))
                    return "";

                if (string.IsNullOrEmpty(encryptModel.ReqEncoding))
                    return "";

                Encoding encoding = null;

                if (encryptModel.ReqEncoding != "默认编码")
                {
                    encoding = Encoding.GetEncoding(encryptModel.ReqEncoding);
                }
                else
                {
                    encoding = Encoding.UTF8;
                }

                switch (encryptModel.ReqEncypt)
                {
                    case "DES_ECB编码":
                        // The input must be Base64 because AllEncrypt's DES case produces Base64;
                        // invalid Base64 throws, and the exception message becomes the result.
                        strReq = encoding.GetString(CryptHelper.DesDecrypt(Convert.FromBase64String(encryptModel.ReqText), encryptModel.EnPass, System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7));

                        break;
                    case "AES_ECB编码":
                        strReq = CryptHelper.AESDecrypt(encryptModel.ReqText, encryptModel.EnPass, encoding);

                        break;

                    case "AES_BASE64编码":
                        strReq = CryptHelper.StringDecrypt(encryptModel.ReqText, encryptModel.EnPass, encoding);
                        break;   

                    case "BASE64编码":
                        strReq = CryptHelper.Base64Decrypt(encryptModel.ReqText, encoding);
                        break;

                    case "MD5编码":
                        // An MD5 digest cannot be reversed, so this option always returns an empty
                        // string.
                        strReq = "";
                        break;

                    default:
                        strReq = "不支持的类型：" + encryptModel.ReqEncypt;
                        break;
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message);

                strReq = ex.Message;


            }

            return strReq;
        }


    }
}
