// Xamasoft.JsonClassGenerator 的替身：由示例 Json 推出 JSON Schema，
// 交给 NJsonSchema.CodeGeneration.CSharp 生成 C# 类，写入 TargetFolder\MainClass.cs。
using System.IO;
using NJsonSchema;
using NJsonSchema.CodeGeneration.CSharp;

namespace Xamasoft.JsonClassGenerator
{
    public class JsonClassGenerator
    {
        public string Example { get; set; }
        public bool InternalVisibility { get; set; }
        public CodeWriters.CSharpCodeWriter CodeWriter { get; set; }
        public string Namespace { get; set; }
        public string TargetFolder { get; set; }
        public string MainClass { get; set; }
        /// <summary>
        /// 为 false 时成员生成为字段
        /// </summary>
        public bool UseProperties { get; set; }
        // 以下选项 NJsonSchema 没有对应的设置：类总是帕斯卡命名、不嵌套、不加混淆特性、每次生成一个文件
        public bool ExplicitDeserialization { get; set; }
        public bool NoHelperClass { get; set; }
        public bool UsePascalCase { get; set; }
        public bool UseNestedClasses { get; set; }
        public bool ApplyObfuscationAttributes { get; set; }
        public bool SingleFile { get; set; }
        public bool ExamplesInDocumentation { get; set; }

        public void GenerateClasses()
        {
            JsonSchema schema = JsonSchema.FromSampleJson(Example);
            CSharpGeneratorSettings settings = new CSharpGeneratorSettings
            {
                Namespace = Namespace,
                ClassStyle = CSharpClassStyle.Poco,
                TypeAccessModifier = InternalVisibility ? "internal" : "public",
            };
            string code = new CSharpGenerator(schema, settings).GenerateFile(MainClass);
            if (!UseProperties)
            {
                code = code.Replace(" { get; set; }", ";");
            }
            File.WriteAllText(Path.Combine(TargetFolder, MainClass + ".cs"), code);
        }
    }
}

namespace Xamasoft.JsonClassGenerator.CodeWriters
{
    /// <summary>
    /// 生成 C# 代码（替身只写 C#）
    /// </summary>
    public class CSharpCodeWriter
    {
    }
}
