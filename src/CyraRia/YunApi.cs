/*
 * Holds process-wide settings in static fields and declares User32 imports for setting window
 * text, finding child windows and moving a window. Title and localVersion are filled once, at type
 * initialization, by index lookups; the other fields start empty or at defaults and are public and
 * writable, so any assignment is seen everywhere.
 */
using MiniBlink;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Runtime.InteropServices;

namespace CyraRia
{
    public static class YunApi
    {
        /// <summary>
        /// 程序标题
        /// </summary>
        public static string Title = StringResources.j.E4FKlcAM5(1038);
        /// <summary>
        /// 设置窗体标题
        /// </summary>
        /// <param name="hWnd">句柄</param>
        /// <param name="lParam">标题内容</param>
        [DllImport("User32.DLL", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, string lParam);
        /// <summary>
        /// Goes with the uint/string SendMessage overload: lParam carries the new text.
        /// </summary>
        public const uint WM_SETTEXT = 0x000C;


        /// <summary>
        /// 查询句柄
        /// </summary>
        /// <param name="hwndParent">父句柄</param>
        /// <param name="hwndChildAfter">子句柄</param>
        /// <param name="lpszClass">类名</param>
        /// <param name="lpszWindow">标题</param>
        [DllImport("User32.DLL", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);


        /// <summary>
        /// 移动窗体
        /// </summary>
        [DllImport("User32.DLL", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// Used with the int SendMessage overload; after ReleaseCapture, wParam SC_MOVE + HTCAPTION
        /// (0xF012) starts a move as if the caption were dragged.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x112;
        public const int SC_MOVE = 0xF010;
        public const int HTCAPTION = 0x0002;
        /// <summary>
        /// Same entry point as the text overload; the compiler picks it by int Msg and int lParam.
        /// </summary>
        [DllImport("User32.DLL", EntryPoint = "SendMessage")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// 版本号
        /// </summary>
        public static string localVersion = StringResources.j.E4FKlcAM5(1066);
        /// <summary>
        /// 布局面板样式
        /// </summary>
        public static string Mayout=string.Empty;
        /// <summary>
        /// 管理目录
        /// </summary>
        public static string Mdir = string.Empty;
        public static int WebPort = 5125;
        public static string WebUrl = string.Empty;
        /// <summary>
        /// Starts as "" rather than null, so string calls on it before assignment do not throw.
        /// </summary>
        public static string Navi_index = "";

    }
}
