/*
 * Builds an HTML navigation menu from the CodeLibModel table and returns the stored code text of
 * single entries. GetGroupHmtl turns every Level 1 record into a group item and the records whose
 * ParentId matches it into a nested "submenu" list. Each record's Context holds Base64-encoded
 * UTF-8 text that is decoded back to a string. While building the menu, GetGroupHmtl also writes a
 * marker file per child into a cache folder under YunApi.Mayout and can set the shared
 * YunApi.Navi_index.
 */
using CyraRia.Modles;
using CyraRia.Properties;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;

namespace CyraRia.Manage
{
    public class CodeManage : DbContext<CodeLibModel>
    {

        /// <summary>
        /// Should run before the query methods on a new database, because they read the table that
        /// InitTables creates.
        /// </summary>
        public void CreatTable()
        {
            MDb.CodeFirst.BackupTable(int.MaxValue).InitTables<CodeLibModel>();              //设置如果有列不一样则备份表并且创建新表
        }
        /// <summary>
        /// Runs one query for the groups and then one more per group for its children.
        /// </summary>
        public string GetGroupHmtl()
        {
            var datalist = CurrentDb.AsQueryable().Where(it => it.Level == 1).ToList();         //使用第二级目录
            StringBuilder RetHmtl = new StringBuilder();

            foreach (CodeLibModel Item in datalist)
            {
                // The group's li is left open so the child ul can be nested inside it before the
                // closing tag is appended below.
                string group_hmlt = "<li>" + Resources.Group_hmtl.Replace("【info.title】", Item.Title)
                                      .Replace("【li_more】", Resources.href_url_无数据)
                                .Replace("【li_class】", Resources.Group_class)                                                                    //下面tr样式
                             .Replace("【submenu】", "")                                                                                               //是否设置成二级目录
                    ;
                var childdata = CurrentDb.AsQueryable().Where(it => it.ParentId == Item.Id).ToList();
                var ChildHmtl = new StringBuilder();
                string ul_class = "submenu";
                ChildHmtl.Append("<ul class=\"" + ul_class + "\">");
                foreach (var childItem in childdata)
                {
                    // For Id 7 this gives "givedlg_sys_config_@7@", which is used both in the link
                    // and as the cache file name.
                    string navi = "givedlg_sys_config_@" + childItem.Id + "@";
                    // For Id 7 and Title "Sort" the page function receives "@7@Sort"; any "~" in
                    // the text becomes a carriage return.
                    string url = ("javascript:MIni.set_url_Get_data(\"@" + childItem.Id + "@" + childItem.Title + "\");").Replace("~", "\r");
                    string child_hmlt = Resources.Group_hmtl.Replace("【info.title】", childItem.Title);
                    child_hmlt = child_hmlt.Replace("【li_more】", Resources.href_url_有数据.Replace("【info.id】", navi))
                                          .Replace("【li_class】", "")
                                          .Replace("【info.url】", url);

                    // A Context that is not valid Base64 makes FromBase64String throw, which stops
                    // the whole menu build.
                    byte[] CodeBytes = System.Convert.FromBase64String(childItem.Context);
                    string code = System.Text.Encoding.UTF8.GetString(CodeBytes).Trim();
                    string cache = "1";
                    if (!Directory.Exists(YunApi.Mayout + "\\cache"))
                    {
                        Directory.CreateDirectory(YunApi.Mayout + "\\cache");
                    }
                    // Writes "1" to a file named after navi, overwriting it on every call.
                    File.WriteAllText(YunApi.Mayout + "\\cache\\" + navi, cache);

                    // Only fills Navi_index while it is empty, so it keeps the first child navi
                    // seen across all groups and later calls.
                    if (string.IsNullOrEmpty(YunApi.Navi_index)) { YunApi.Navi_index = navi; }

                    child_hmlt = child_hmlt + "\r\n";
                    ChildHmtl.Append(child_hmlt);
                }
                ChildHmtl.Append("</ul>");
                RetHmtl.Append(group_hmlt + ChildHmtl.ToString() + "</li>");
            }
            return RetHmtl.ToString();
        }
        public string GetCsharpCode(int id)
        {
            // A non-positive id and a missing row both give an empty string, the same result as an
            // entry whose code is empty.
            if (id <= 0) { return ""; }
            var info = CurrentDb.AsQueryable().InSingle(id);
            if (info == null) { return ""; }
            byte[] CodeBytes = System.Convert.FromBase64String(info.Context);
            var RetHmtl = System.Text.Encoding.UTF8.GetString(CodeBytes).Trim();
            return RetHmtl;
        }
    }  
}
