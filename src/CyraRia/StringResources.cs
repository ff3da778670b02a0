/*
 * Maps a numeric id to a fixed program string: the title or the version number.
 */
namespace CyraRia
{
    /// <summary>
    /// 程序字符串表
    /// </summary>
    internal static class StringResources
    {
        internal static class j
        {
            public static string E4FKlcAM5(int id)
            {
                switch (id)
                {
                    case 1038:
                        return "CyraRia";        //程序标题
                    case 1066:
                        return "1.0.0";          //版本号
                    // An unknown id gives an empty string instead of throwing.
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
