/*
 * Sets the program's paths and the local web address in YunApi, creates the database table, and
 * starts the web server on YunApi.WebPort over the web folder. It then opens a window whose
 * browser control loads the main page from that server. The paths must be set first, since later
 * steps and the log build on them.
 */
using CyraRia.Manage;
using CyraRia.WebService;
using MiniBlink;
using System;
using System.IO;
using System.Windows.Forms;

namespace CyraRia
{
    static class Program
    {
        /// <summary>
        /// 程序入口：建表，启动网页服务，打开窗体
        /// </summary>
        [STAThread]
        static void Main()
        {
            // StartupPath has no trailing separator, so one is added; Mayout and other paths are
            // built from this by plain concatenation.
            YunApi.Mdir = Application.StartupPath + Path.DirectorySeparatorChar;
            YunApi.Mayout = YunApi.Mdir + "web" + Path.DirectorySeparatorChar;
            YunApi.WebUrl = "http://127.0.0.1:" + YunApi.WebPort + "/csharp/main.html";
            new CodeManage().CreatTable();
            AyoutServer server = new AyoutServer { ServerRoot = YunApi.Mayout, Logger = new ConsoleLogger() };
            // The server must be listening before the browser loads WebUrl, which points at this
            // same port.
            server.Start(YunApi.WebPort);

            Form form = new Form { Text = YunApi.Title + " " + YunApi.localVersion };
            BlinkBrowser browser = new BlinkBrowser { Dock = DockStyle.Fill };
            form.Controls.Add(browser);
            browser.LoadUrl(YunApi.WebUrl);
            // Blocks on the message loop until the window is closed.
            Application.Run(form);
        }
    }
}
