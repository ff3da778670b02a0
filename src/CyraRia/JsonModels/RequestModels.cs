/*
 * Three request models whose string properties Newtonsoft.Json binds to snake_case keys through
 * JsonProperty, so each C# name can change without changing the JSON shape.
 */
using Newtonsoft.Json;

namespace CyraRia.JsonModels
{
    public class EncryptModel
    {
        [JsonProperty("req_text")]
        public string ReqText { get; set; }
        [JsonProperty("req_encoding")]
        public string ReqEncoding { get; set; }
        /// <summary>
        /// Newtonsoft binds the key "req_encypt" exactly as spelled here; renaming the property
        /// leaves the expected key unchanged.
        /// </summary>
        [JsonProperty("req_encypt")]
        public string ReqEncypt { get; set; }
        [JsonProperty("en_pass")]
        public string EnPass { get; set; }
        [JsonProperty("req_decrypt")]
        public string ReqDecrypt { get; set; }
    }

    /// <summary>
    /// Every property is a string, so any key missing from the input leaves its property null under
    /// Newtonsoft's default settings.
    /// </summary>
    public class JsonToCsharp
    {
        [JsonProperty("json_space")]
        public string JsonSpace { get; set; }
        [JsonProperty("json_class")]
        public string JsonClass { get; set; }
        [JsonProperty("req_type")]
        public string ReqType { get; set; }
        [JsonProperty("req_visibility")]
        public string ReqVisibility { get; set; }
        [JsonProperty("json_path")]
        public string JsonPath { get; set; }
        [JsonProperty("req_body")]
        public string ReqBody { get; set; }
    }

    /// <summary>
    /// Uses the key names "req_body" and "req_encoding" that other models here also use; each class
    /// maps them on its own.
    /// </summary>
    public class MakeCsharpJson
    {
        [JsonProperty("req_method")]
        public string ReqMethod { get; set; }
        [JsonProperty("req_encoding")]
        public string ReqEncoding { get; set; }
        [JsonProperty("redirect")]
        public string Redirect { get; set; }
        [JsonProperty("req_url")]
        public string ReqUrl { get; set; }
        [JsonProperty("req_body")]
        public string ReqBody { get; set; }
        [JsonProperty("req_cook")]
        public string ReqCook { get; set; }
        [JsonProperty("req_head")]
        public string ReqHead { get; set; }
    }
}
