/*
 * A news tile whose title, img, uri and isChinese are set by its creator before it loads. On
 * Loaded it sends later web requests through the system proxy, binds the image string, and shows
 * the decoded title. Clicking the title opens its link in the default browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;
using System.Net.Http;
using System.Diagnostics;
using System.Windows.Media.Animation;

namespace Notice
{
    /// <summary>
    /// UC_NewsItem.xaml 的互動邏輯
    /// </summary>
    public partial class UC_NewsItem : UserControl
    {
        public string title { get; set; }
        public string img { get; set; }
        public string uri { get; set; }
        public int index { get; set; }
        public bool isChinese { get; set; }

        public UC_NewsItem()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The default proxy is process-wide, so this affects every later WebRequest in the
            // app, not just this tile, and it runs again each time a tile loads.
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            WebRequest.DefaultWebProxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // The image string itself becomes the DataContext so XAML bindings can read it.
            DataContext = img;
            txt_News_title.Text = System.Web.HttpUtility.HtmlDecode(title);

            if (isChinese)
            {
                txt_News_title.FontFamily = new FontFamily("Microsoft JhengHei UI Light");
            }
        }

        private void txt_title_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Uri link;
            // Only absolute http or https links start a process; relative, malformed or file links
            // do nothing.
            if (Uri.TryCreate(uri, UriKind.Absolute, out link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(link.AbsoluteUri);
            }
        }
    }
}
