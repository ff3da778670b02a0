// SqlSugar 的替身：只有程序调用到的成员，SQL 交给 Microsoft.Data.Sqlite 在 SQLite 上执行。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace SqlSugar
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsIdentity { get; set; }
        public bool IsPrimaryKey { get; set; }
        public int Length { get; set; }
    }

    public enum DbType
    {
        Sqlite
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
    }

    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class AopProvider
    {
        /// <summary>
        /// 每条语句执行前调用：语句和它的参数
        /// </summary>
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
    }

    public class Utilities
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }

    public class SqlSugarClient
    {
        public SqlSugarClient(ConnectionConfig config)
        {
            CurrentConnectionConfig = config;
        }

        public ConnectionConfig CurrentConnectionConfig { get; }
        public AopProvider Aop { get; } = new AopProvider();
        public Utilities Utilities { get; } = new Utilities();
        public CodeFirstProvider CodeFirst
        {
            get { return new CodeFirstProvider(this); }
        }

        /// <summary>
        /// 执行 SQL，返回每一行（列名到值）；每次打开并关闭连接
        /// </summary>
        internal List<Dictionary<string, object>> Query(string sql, params SugarParameter[] paras)
        {
            Aop.OnLogExecuting?.Invoke(sql, paras);
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            // This stub opens and closes the connection for every statement and never reads
            // IsAutoCloseConnection, while SqlSugar keeps the connection open when that flag is
            // false.
            using (SqliteConnection connection = new SqliteConnection(CurrentConnectionConfig.ConnectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                foreach (SugarParameter para in paras)
                {
                    command.Parameters.AddWithValue(para.ParameterName, para.Value);
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Dictionary<string, object> row = new Dictionary<string, object>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        internal static string TableName(Type type)
        {
            SugarTable table = type.GetCustomAttribute<SugarTable>();
            return table == null ? type.Name : table.TableName;
        }

        internal static SugarColumn Column(PropertyInfo property)
        {
            return property.GetCustomAttribute<SugarColumn>() ?? new SugarColumn();
        }
    }

    public class CodeFirstProvider
    {
        private readonly SqlSugarClient client;

        public CodeFirstProvider(SqlSugarClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// 列不一样时先备份旧表（改名保留）再建新表
        /// </summary>
        public CodeFirstProvider BackupTable(int maxBackupDataRows)
        {
            // The body is empty in this stub, and the row count is ignored. InitTables renames a
            // changed table whether or not this was called, while in SqlSugar this call is what
            // turns the backup on.
            return this;
        }

        public void InitTables<T>()
        {
            string table = SqlSugarClient.TableName(typeof(T));
            PropertyInfo[] properties = typeof(T).GetProperties();
            List<string> columns = client.Query("PRAGMA table_info(\"" + table + "\")").Select(row => (string)row["name"]).ToList();
            // Only column names are compared, so a changed type or length alone leaves the table
            // as it is.
            if (columns.Count > 0 && columns.OrderBy(name => name).SequenceEqual(properties.Select(p => p.Name).OrderBy(name => name)))
            {
                return;
            }
            if (columns.Count > 0)
            {
                client.Query("ALTER TABLE \"" + table + "\" RENAME TO \"" + table + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\"");
            }
            client.Query("CREATE TABLE \"" + table + "\" (" + string.Join(", ", properties.Select(ColumnSql)) + ")");
        }

        private static string ColumnSql(PropertyInfo property)
        {
            SugarColumn column = SqlSugarClient.Column(property);
            // Every property that is not a string becomes INTEGER in this stub, whereas SqlSugar
            // picks a column type for each property type.
            string type = property.PropertyType == typeof(string) ? (column.Length > 0 ? "VARCHAR(" + column.Length + ")" : "TEXT") : "INTEGER";
            if (column.IsPrimaryKey)
            {
                type += column.IsIdentity ? " PRIMARY KEY AUTOINCREMENT" : " PRIMARY KEY";
            }
            return "\"" + property.Name + "\" " + type;
        }
    }

    public class SimpleClient<T> where T : class, new()
    {
        private readonly SqlSugarClient client;

        public SimpleClient(SqlSugarClient client)
        {
            this.client = client;
        }

        public SugarQueryable<T> AsQueryable()
        {
            return new SugarQueryable<T>(client);
        }
    }

    public class SugarQueryable<T> where T : class, new()
    {
        private readonly SqlSugarClient client;
        private readonly List<Func<T, bool>> filters = new List<Func<T, bool>>();

        public SugarQueryable(SqlSugarClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// 条件在读出行之后于内存中筛选
        /// </summary>
        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            // SqlSugar translates the expression into a SQL WHERE clause, but this stub compiles
            // it, so ToList reads the whole table first.
            filters.Add(expression.Compile());
            return this;
        }

        public List<T> ToList()
        {
            return Read("SELECT * FROM \"" + SqlSugarClient.TableName(typeof(T)) + "\"").Where(item => filters.All(filter => filter(item))).ToList();
        }

        /// <summary>
        /// 按主键取一行，没有时为 null
        /// </summary>
        public T InSingle(object primaryKey)
        {
            PropertyInfo key = typeof(T).GetProperties().First(p => SqlSugarClient.Column(p).IsPrimaryKey);
            return Read("SELECT * FROM \"" + SqlSugarClient.TableName(typeof(T)) + "\" WHERE \"" + key.Name + "\" = @key", new SugarParameter("@key", primaryKey)).FirstOrDefault();
        }

        private List<T> Read(string sql, params SugarParameter[] paras)
        {
            List<T> list = new List<T>();
            foreach (Dictionary<string, object> row in client.Query(sql, paras))
            {
                T item = new T();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    object value;
                    if (row.TryGetValue(property.Name, out value) && value != null)
                    {
                        property.SetValue(item, Convert.ChangeType(value, property.PropertyType));
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
