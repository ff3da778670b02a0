/*
 * Entity class that SqlSugar maps to a database table, holding a titled text entry with level,
 * parent id and creation time stored as a string.
 */
namespace CyraRia.Modles
{
    /// <summary>
    /// Table name is given explicitly, so the class name is not used for mapping.
    /// </summary>
    [SqlSugar.SugarTable("CodeLi")]
    public class CodeLibModel
    {
        /// <summary>
        /// Identity primary key, so the database assigns the value on insert.
        /// </summary>
        [SqlSugar.SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int Id { get; set; }
        //等级
        public int Level { get; set; }
        //父级ID
        public int ParentId { get; set; }
        /// <summary>
        /// 代码标题
        /// </summary>
        [SqlSugar.SugarColumn(Length = 255)]
        public string Title { get; set; }
        //内容
        public string Context { get; set; }
        //创建时间
        public string CreateTime { get; set; }
    }
}
