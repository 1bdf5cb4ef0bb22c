/*
 * Static helpers for building embedded-image sources, checking connectivity through wininet, and
 * reformatting a date with the zh-TW culture.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Notice { 
    class cfunction
    {
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int conState, int reder);

        public static BitmapImage GetImageSource(string appName ,string imageFolder , string imageName)
        {
            // For example, ("App", "Images", "a.png") gives "/App;component/Images/a.png", a
            // resource in assembly App.
            Uri uri = new Uri(string.Format(@"/{0};component/{1}/{2}", appName,imageFolder,imageName), UriKind.Relative);
            return new BitmapImage(uri);
        }
       
        public static Boolean IsConnectedToInternet()
        {
            int Desc = 0;
            // The connection flags written to Desc are discarded; only the boolean result is
            // returned.
            return InternetGetConnectedState(out Desc, 0);
        }

        public static DateTime ConvertDateTo_Tw(DateTime Date)
        {
            CultureInfo TaiwanCulture = new CultureInfo("zh-TW", false);
            // Takes the second zh-TW format, then Convert.ToDateTime reparses that text using the
            // current culture.
            string strOut = Date.GetDateTimeFormats(TaiwanCulture)[1];
            return Convert.ToDateTime(strOut);
        }
    }
}
