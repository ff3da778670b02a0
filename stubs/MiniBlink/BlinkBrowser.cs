// MiniBlink 的替身：MiniBlink 是只能在 Windows 上运行的 Chromium 原生渲染控件，这里不重写它。
// 这个普通的 WinForms 控件不渲染网页，只显示要求它加载的地址；网页请用任意浏览器打开。
using System.Windows.Forms;

namespace MiniBlink
{
    public class BlinkBrowser : Label
    {
        /// <summary>
        /// 加载网址（只显示地址）
        /// </summary>
        public void LoadUrl(string url)
        {
            Text = url;
        }
    }
}
