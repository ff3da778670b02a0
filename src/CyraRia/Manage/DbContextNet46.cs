/*
 * Generic base that opens a SqlSugar client on the SQLite file CyraRia.db in YunApi.Mdir and
 * prints every executed SQL statement with its parameters to the console.
 */
using System;
using System.Linq;
using SqlSugar;
using CyraRia.Modles;

namespace CyraRia.Manage
{
    public  class DbContext<T> where T : class, new()
    {
        public SqlSugarClient MDb;
        /// <summary>
        /// A new SimpleClient is built on every access, all sharing the one MDb client.
        /// </summary>
        public SimpleClient<T> CurrentDb { get { return new SimpleClient<T>(MDb); } }
        public DbContext()
        {
            MDb = new SqlSugarClient(new ConnectionConfig { ConnectionString = "Data Source=" + YunApi.Mdir + "CyraRia.db", DbType = DbType.Sqlite, IsAutoCloseConnection = true });
            MDb.Aop.OnLogExecuting = OnExcuting;
        }
        /// <summary>
        /// 打印sql
        /// </summary>
        private void OnExcuting(string sql, SugarParameter[] paras)
        {
            // Parameters are printed as a serialized name-to-value map; duplicate parameter names
            // would make ToDictionary throw.
            Console.WriteLine(sql + "\r\n" + MDb.Utilities.SerializeObject(paras.ToDictionary(it => it.ParameterName, it => it.Value)));
            Console.WriteLine();
        }
    }


}
