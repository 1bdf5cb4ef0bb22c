/*
 * Shows a notification pop-up that tells the user about new news items, new FAQ entries and a
 * pending update, and closes itself when there is nothing to show. At load it checks for an
 * internet connection, gets a reference date, and reads per-user registry values to decide whether
 * news and FAQ lists are due. It then posts form requests to a web service, builds the visible
 * sections from the returned JSON arrays, and sizes the window before sliding the panel in. A
 * named mutex allows one instance per session, and a window-message hook lets another process flag
 * an update or ask it to close. A DispatcherTimer and shared fade animations rotate news items and
 * FAQ titles, and the image and text handlers let the user step through them or open links.
 */
using General;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace Notice
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Hidden 1x1 tool window that owns this window. Every close path closes it after this
        /// window so the owner does not stay open alone.
        /// </summary>
        Window main_window;
        /// <summary>
        /// Created in Reload only when there is news or FAQ content, so it can be null and every
        /// use checks for that first.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Created with initial ownership and kept for the window's lifetime, which keeps later
        /// instances from starting.
        /// </summary>
        private Mutex AppMutex;
        /// <summary>
        /// Reference date for every registry date comparison, for the daily request code and for
        /// the dates written back to the registry.
        /// </summary>
        DateTime date_now;
        /// <summary>
        /// Fade-in shared by news items and the FAQ title; each step replaces any running opacity
        /// animation on its target.
        /// </summary>
        DoubleAnimation Animation_in = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1.5)));
        /// <summary>
        /// Fade-out whose Completed event, subscribed in Window_Loaded, hides the current news item
        /// and shows the next one.
        /// </summary>
        DoubleAnimation Animation_news_out = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1.5)));
        /// <summary>
        /// Fade-out for the FAQ title; its Completed handler swaps in the next title.
        /// </summary>
        DoubleAnimation Animation_faq_out = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1.5)));
        /// <summary>
        /// The three bool_new flags decide which sections Reload keeps visible. bool_newsLeft and
        /// bool_faqsLeft hold the direction of the step that is in progress, so the Completed
        /// handlers know which way to move.
        /// </summary>
        bool bool_newUpdate = false, bool_newNews = false, bool_newFAQ = false, bool_IsChinese = false, bool_IsGaming = true, bool_newsLeft = true, bool_faqsLeft = true;
        /// <summary>
        /// Index of the visible news child in pan_flow and of the FAQ entry shown in
        /// txt_FAQ_command.
        /// </summary>
        int int_News_children = 0, int_FAQ_children = 0;
        /// <summary>
        /// Lower-cased UI culture name such as "zh-tw". Reload trims it to the part after the
        /// hyphen before it is sent as the request's lang field.
        /// </summary>
        string languageName = System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();
        JArray array_News;
        JArray array_FAQ;
        /// <summary>
        /// Culture used for every ParseExact of the "yyyyMMdd" strings stored in the registry.
        /// </summary>
        IFormatProvider culture = new CultureInfo("zh-TW", true);
        /// <summary>
        /// Base registry path. Reload appends the 32-bit node on 64-bit systems and then the notice
        /// subkey.
        /// </summary>
        string reg_key_software = @"HKEY_CURRENT_USER\SOFTWARE";
        /// <summary>
        /// Fallback for missing registry dates. Because it is far in the past, a first run always
        /// counts as due.
        /// </summary>
        string str_start_date = "19900101";
        /// <summary>
        /// Link to the product FAQ list, taken from the newest FAQ entry. It stays empty until FAQs
        /// load, and OpenWebPage ignores it while empty.
        /// </summary>
        string str_FAQ_list = "";


        /// <summary>
        /// Builds the hidden owner before the single-instance check, so both windows can be closed
        /// together when another instance already runs.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            HideWindows();

            bool createNew;
            // The Local\ prefix scopes the mutex to the current session. createNew is false when
            // another instance in that session already owns it.
            AppMutex = new System.Threading.Mutex(true, @"Local\HelpDesk_Notice", out createNew);
            if (!createNew)
            {
                Close();

                if (main_window != null)
                    main_window.Close();

            }
            // The message hook needs the window handle, which only exists once SourceInitialized
            // fires.
            SourceInitialized += MainWindow_SourceInitialized;
        }
        /// <summary>
        /// Shows a 1x1 tool window off-screen at -100,-100, makes it this window's Owner and then
        /// hides it. It is shown first because WPF refuses an owner window that has never been
        /// shown.
        /// </summary>
        private void HideWindows()
        {
            main_window = new System.Windows.Window();
            main_window.Top = -100;
            main_window.Left = -100;
            main_window.Width = 1;
            main_window.Height = 1;
            main_window.WindowStyle = WindowStyle.ToolWindow;
            main_window.Show();
            this.Owner = main_window;
            main_window.Hide();
        }

        void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr mainWindowPtr = new WindowInteropHelper(this).Handle;
            HwndSource mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);
            // Routes every window message through WndProc so messages posted by another process
            // can reach this window.
            mainWindowSrc.AddHook(WndProc);
        }

        /// <summary>
        /// Acts only on the custom control message and chooses the action from wParam. It always
        /// returns zero without setting handled, so every message still gets default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == Constants.__WM_PELRAVEL_CONTROL_MESSAGE__)
            {
                // do the work
                if (Constants.__WM_HELPDESK_NEWUPDATE__ == wParam.ToInt32())
                {
                    this.bool_newUpdate = true;
                    // Reuses the open panel: Reload(false) stops the timer, reveals the update
                    // section and re-runs sizing without the slide-in.
                    Reload(false);
                }
                else if (Constants.__WM_HELPDESK_REQUEST_TO_SHUTDOWN__ == wParam.ToInt32())
                {
                    // Closes this window, asks the application to shut down and then closes the
                    // hidden owner as well.
                    Close();
                    System.Windows.Application.Current.Shutdown();
                    if (main_window != null)
                        main_window.Close();

                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Runs the startup sequence only when online. It picks the reference date, runs Reload,
        /// hooks display changes and animation completions, and then chooses the visual theme from
        /// the machine's model name.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (cfunction.IsConnectedToInternet())
            {
                date_now = Connect.GetNetworkTime(1000, false);

                // MinValue means the network time could not be read. In that case the local clock
                // shifted to UTC+8 is used.
                if (date_now == DateTime.MinValue)
                    date_now = DateTime.Now.ToUniversalTime().AddHours(8);

                date_now = cfunction.ConvertDateTo_Tw(date_now);

                Reload();

                // A display settings change re-runs sizing with false, so the panel is resized but
                // does not slide in again.
                Microsoft.Win32.SystemEvents.UserPreferenceChanged += delegate { SizeChange(false); };
                // Both fade-out handlers are attached here, once per window. NextNews and NextFAQ
                // rely on them to finish each animated step.
                Animation_news_out.Completed += Animation_news_out_Completed;
                Animation_faq_out.Completed += Animation_faq_out_Completed;

            }
            else
            {
                // Without an internet connection nothing can be fetched, so both windows close and
                // the theme code below is skipped.
                Close();

                if (main_window != null)
                    main_window.Close();
                return;
            }

            string modellabel = GetMarketingName();

            // IndexOf returns 0 only when the name starts with "G". An empty name from a failed
            // WMI query gives -1 and falls into the general theme, unless it contains the second
            // keyword.
            if (modellabel.IndexOf("G") != 0 && !modellabel.ToLower().Contains("vortex"))
            {
                // bool_IsGaming also decides which hover images the arrow handlers load and which
                // highlight colour the text links use.
                bool_IsGaming = false;
                img_header.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "header_bg_general.png");
                img_FAQ.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "uploading_icon_general.png");
                txt_FAQ.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 164, 255));
            }
        }


        /// <summary>
        /// Each tick advances both carousels forward with a fade. Each step does nothing when its
        /// list has fewer than two entries.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            if (array_News != null)
            {
                NextNews(false, false);
            }
            if (array_FAQ != null)
            {
                NextFAQ(false, false);
            }
        }

        /// <summary>
        /// With firstStart true it builds the whole panel: it reads the arguments and registry,
        /// fetches news and FAQs when they are due, creates the timer, and hides empty sections. It
        /// closes when nothing is new. With false it only re-shows the update section. Both paths
        /// end in SizeChange and a timer restart.
        /// </summary>
        private void Reload(bool firstStart = true)
        {
            // The window stays collapsed until SizeChange has sized it and makes it visible.
            Top = Left = 0;
            this.Visibility = Visibility.Collapsed;

            if (firstStart)
            {

                string[] arguments = System.Environment.GetCommandLineArgs();

                // A launch argument equal to the new-update constant turns the update section on,
                // just as the window message does later.
                if (arguments.Length > 1 && arguments[1] == Constants.__ARGUMENT_NEW_UPDATE__)
                {
                    Helpers.Log("Notice get new update!!");
                    this.bool_newUpdate = true;
                }
                // Default period in days, used when the registry has no period value.
                int int_notice_period = 7;


                try
                {

                    // On 64-bit Windows the path is pointed at the 32-bit registry view
                    // explicitly.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        reg_key_software += @"\Wow6432Node";

                    }
                    reg_key_software += @"\MSI\" + Constants.__WINDOW_TITLE_OF_HELP_DESK__ + @"\" + Constants.__REG_SUBKEY_NOTICE__;
                    // GetValue returns the default 7 when the value is missing. It returns null
                    // when the key itself is missing, and the resulting exception lands in the
                    // catch that closes the pop-up.
                    int_notice_period = Convert.ToInt32(Registry.GetValue(reg_key_software, Constants.__REG_KEYNAME_NOTICE_PERIOD__, 7).ToString());

                    // LastNews is the date news was last checked. It is separate from the date of
                    // the newest news shown, which GetData keeps under its own key.
                    string str_LastNews = Registry.GetValue(reg_key_software, "LastNews", str_start_date).ToString();
                    DateTime time_LastNews = cfunction.ConvertDateTo_Tw(DateTime.ParseExact(str_LastNews, "yyyyMMdd", culture));

                    // Worked example: "zh-tw" sets bool_IsChinese and leaves "tw". "en-us" leaves
                    // "us". A two-letter name such as "en" is kept as it is.
                    if (languageName.Length > 2)
                    {
                        if (languageName.Substring(0, 2).ToLower() == "zh")
                        {
                            bool_IsChinese = true;

                        }
                        languageName = languageName.Substring(3, 2);

                    }

                    // A period of 65535 (ushort.MaxValue) switches news off completely.
                    if (int_notice_period != ushort.MaxValue)
                    {
                        // News is fetched only when the last check was not today and is more than
                        // the period ago. With a period of 7, a check 8 days before date_now
                        // passes, but one exactly 7 days before does not, because the comparison
                        // is strict.
                        if (time_LastNews != date_now)
                        {
                            if (time_LastNews.AddDays(int_notice_period) < date_now)
                            {
                                Helpers.Log("Notice get News");
                                GetData(true);

                                if (array_News != null)
                                {
                                    // With zero or one news item there is nothing to step through,
                                    // so both arrows are hidden.
                                    if (pan_flow.Children.Count <= 1)
                                    {
                                        img_News_Left.Visibility = Visibility.Hidden;
                                        img_News_Right.Visibility = Visibility.Hidden;
                                    }
                                    Helpers.Log("Notice News count:" + pan_flow.Children.Count.ToString());

                                    // LastNews is written only when the response parsed into an
                                    // array. An "Empty result." reply leaves it unchanged, so the
                                    // next run checks again.
                                    Registry.SetValue(reg_key_software, "LastNews", date_now.ToString("yyyyMMdd"), RegistryValueKind.String);
                                }
                                else
                                {
                                    Helpers.Log("No any News");
                                }
                            }
                        }
                    }
                    int int_FAQ_period = 7;
                    // FAQs have their own period and the same 65535 off switch, read from a
                    // separate registry value.
                    int_FAQ_period = Convert.ToInt32(Registry.GetValue(reg_key_software, Constants.__REG_KEYNAME_NOTICE_PERIOD_FAQ__, 7).ToString());

                    if (int_FAQ_period != ushort.MaxValue)
                    {
                        string str_LastFAQ = Registry.GetValue(reg_key_software, "LastFAQ", str_start_date).ToString();
                        DateTime time_LastFAQ = cfunction.ConvertDateTo_Tw(DateTime.ParseExact(str_LastFAQ, "yyyyMMdd", culture));

                        if (time_LastFAQ != date_now)
                        {
                            if (time_LastFAQ.AddDays(int_FAQ_period) < date_now)
                            {
                                Helpers.Log("Notice get FAQs");
                                GetData(false);

                                // Unlike LastNews, LastFAQ is written after every fetch, whether
                                // or not anything new came back.
                                Registry.SetValue(reg_key_software, "LastFAQ", date_now.ToString("yyyyMMdd"), RegistryValueKind.String);

                                // The Chinese font is set only when an FAQ list link arrived and
                                // the UI culture is Chinese.
                                if (!(str_FAQ_list == "") && bool_IsChinese)
                                {
                                    txt_FAQ_command.FontFamily = new System.Windows.Media.FontFamily("Microsoft JhengHei UI Light");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading the registry, fetching, parsing or building the
                    // panel ends up here and closes both windows.
                    Helpers.Log("Notice Error: " + ex.Message);

                    Close();
                    if (main_window != null)
                        main_window.Close();
                    return;
                }
                // array_FAQ is non-null whenever FAQs were fetched, even when none are new. So the
                // timer exists whenever a fetch ran or at least one news item was added.
                if (pan_flow.Children.Count >= 1 || array_FAQ != null)
                {
                    _timer = new System.Windows.Threading.DispatcherTimer();
                    _timer.Interval = TimeSpan.FromSeconds(6.5);
                    _timer.Tick += _timer_Tick;
                }

                // Closes when none of the three sections has anything to show.
                if (!bool_newNews && !bool_newUpdate && !bool_newFAQ)
                {
                    Helpers.Log("Notice no data, Close!!");
                    Close();
                    if (main_window != null)
                        main_window.Close();
                    return;
                }

                // Each hidden section's height is subtracted from the Notification panel so that
                // the panel shrinks to fit the sections that remain.
                if (!bool_newNews)
                {
                    News.Visibility = Visibility.Collapsed;
                    Notification.Height -= News.Height;
                }
                if (!bool_newUpdate)
                {
                    Update_notic.Visibility = Visibility.Collapsed;
                    Notification.Height -= Update_notic.Height;
                }
                if (!bool_newFAQ)
                {
                    FAQ.Visibility = Visibility.Collapsed;
                    Notification.Height -= FAQ.Height;
                }

            }
            else
            {
                // On a later update notice, rotation pauses while the section is re-shown and
                // resized, and starts again at the end of Reload.
                if (_timer != null)
                {
                    _timer.Stop();
                }

                // The height is added back only if the section was collapsed at startup, so
                // repeated notices do not grow the panel.
                if (Update_notic.Visibility == Visibility.Collapsed && bool_newUpdate)
                {
                    Update_notic.Visibility = Visibility.Visible;
                    Notification.Height += Update_notic.Height;
                }
            }

            // Passing firstStart on means the slide-in plays only when the panel first appears.
            SizeChange(firstStart);
            if (_timer != null)
            {
                _timer.Start();
            }

        }

        /// <summary>
        /// Sizes the window to the primary screen and scales the 310x435 panel by screen size. The
        /// WinForms Bounds width divided by the WPF screen width gives the scaling factor.
        /// </summary>
        private void SizeChange(bool firstStart)
        {
            double dpi_width, dpi_height, width, height, screenWidth, screenHeight, scaling, viewboxWidth, viewboxHeight;

            dpi_width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            dpi_height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            width = SystemParameters.PrimaryScreenWidth;
            height = SystemParameters.PrimaryScreenHeight;
            double height_2 = SystemParameters.WorkArea.Height;
            // When the work area is shorter than the screen, for example because of a taskbar, the
            // bottom margin lifts the panel by the difference. The -340 right margin is the start
            // point that StartStoryboard animates to 40.
            if (height_2 != height)
            {
                MainViewbox.Margin = new Thickness(0, 0, -340, (height - height_2));
            }

            scaling = dpi_width / width;
            screenWidth = width;
            screenHeight = height;


            // Worked example: bounds 3840x2160 with WPF size 1920x1080 gives scaling 2. Width is
            // 310*2/2=310 and height is 435*2/2=435. At 1366x768 with scaling 1, the result is
            // about 220.6 by 309.3.
            viewboxWidth = 310 * (dpi_width / 1920) / scaling;
            viewboxHeight = 435 * (dpi_height / 1080) / (dpi_height / height);

            MainViewbox.Width = viewboxWidth;
            MainViewbox.Height = viewboxHeight;

            // The window itself covers the whole primary screen in WPF units, and the panel sits
            // inside it.
            this.Width = screenWidth;
            this.Height = screenHeight;

            this.Visibility = Visibility.Visible;
            if (firstStart == true)
            {
                StartStoryboard();
            }
        }

        /// <summary>
        /// Animates the panel's margin over 2 seconds from its current value to a right margin of
        /// 40. The bottom margin is kept, so the taskbar offset from SizeChange survives.
        /// </summary>
        private void StartStoryboard()
        {
            ThicknessAnimation ani1 = new ThicknessAnimation();
            ani1.From = MainViewbox.Margin;
            ani1.To = new Thickness(0, 0, 40, MainViewbox.Margin.Bottom);
            ani1.Duration = System.TimeSpan.FromSeconds(2);
            MainViewbox.BeginAnimation(FrameworkElement.MarginProperty, ani1);
        }

        /// <summary>
        /// Sends a blocking form POST and returns the response body as a string. type true asks for
        /// the news list. false asks for FAQs for this machine's model, or for the shared "common"
        /// list when FAQ_common is set. Each request carries a daily code and the language region.
        /// </summary>
        private string GetResult(bool type, bool FAQ_common = false)
        {

            Uri uri = new Uri("http://app.vendor.example/App/liveupdate");

            // httpclienthandler.UseProxy setting to false to avoid system proxy
            HttpClientHandler httpclienthandler = new HttpClientHandler();
            httpclienthandler.UseProxy = false;
            HttpClient http = new HttpClient(httpclienthandler);

            // Only the Accept header names multipart. The body below is sent URL-encoded.
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));

            List<KeyValuePair<string, string>> pramData = new List<KeyValuePair<string, string>>();

            if (type)
            {
                pramData.Add(new KeyValuePair<string, string>("dType", "get_news_list"));
                pramData.Add(new KeyValuePair<string, string>("page", "none"));
            }
            else
            {
                pramData.Add(new KeyValuePair<string, string>("dType", "get_faq_list"));
                if (FAQ_common)
                {
                    pramData.Add(new KeyValuePair<string, string>("productName", "common"));
                }
                else
                {
                    pramData.Add(new KeyValuePair<string, string>("productName", GetMarketingName()));
                }
                pramData.Add(new KeyValuePair<string, string>("page", "none"));

            }
            // The code field is the lower-case hex MD5 of date_now as "yyyyMMdd" joined with a
            // fixed key. It is 32 characters long and changes when date_now's day changes.
            Byte[] digest = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(date_now.ToString("yyyyMMdd") + "SHARED_KEY_PLACEHOLDER"));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < digest.Length; i++)
            {
                builder.Append(digest[i].ToString("x2"));
            }
            pramData.Add(new KeyValuePair<string, string>("code", builder.ToString()));
            pramData.Add(new KeyValuePair<string, string>("lang", this.languageName));

            HttpContent content = new FormUrlEncodedContent(pramData);
            HttpResponseMessage responds = null;
            try
            {
                // Waiting on Result blocks the UI thread until the service answers or the request
                // fails.
                responds = http.PostAsync(uri, content).Result;
                // A non-success status throws here, after the content of the response is disposed.
                // Inside Reload that lands in the catch, which closes the pop-up.
                responds.EnsureSuccessStatusCode();
            }
            finally
            {
                // The request content, the client and the handler are disposed whether or not the
                // post throws. The response body was already buffered by PostAsync's default
                // completion option, so it can still be read afterwards.
                content.Dispose();
                if (http != null)
                {
                    http.Dispose();
                    httpclienthandler.Dispose();
                }
            }

            string result = responds.Content.ReadAsStringAsync().Result;
            responds.Dispose();
            return result;

        }


        /// <summary>
        /// Fills the news carousel (type true) or the FAQ list (false) with only the entries newer
        /// than the stored last-update date, and records the newest date. It expects the service to
        /// list entries newest first.
        /// </summary>
        private void GetData(bool type)
        {
            if (type)
            {
                // This key holds the publish date of the newest news shown so far, not the date of
                // the last check.
                DateTime time_last_news = cfunction.ConvertDateTo_Tw(DateTime.ParseExact(Registry.GetValue(reg_key_software, Constants.__REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__, str_start_date).ToString(), "yyyyMMdd", culture));

                // HTML line breaks become newlines before parsing. An "Empty result." reply leaves
                // array_News null, and Reload treats that as no news.
                string result = GetResult(true).Replace("<br>", "\n");

                if (!result.Contains("Empty result."))
                {
                    this.array_News = JsonConvert.DeserializeObject<JArray>(result);
                }

                if (array_News != null)
                {
                    // The first entry is taken as the newest. An empty array throws here, and
                    // Reload's catch turns that into closing the window.
                    DateTime news_time = Convert.ToDateTime(array_News[0].Value<string>("publishdate"));
                    if (news_time > time_last_news)
                    {
                        // Adds items in array order until the first one that is not newer. So
                        // pan_flow child i matches array_News[i], which txt_News_title relies on.
                        foreach (JObject item in array_News)
                        {
                            news_time = Convert.ToDateTime(item.Value<string>("publishdate"));
                            if (news_time <= time_last_news)
                            {
                                break;
                            }
                            UC_NewsItem newsitem = new UC_NewsItem();

                            newsitem.img = item.Value<string>("img");
                            newsitem.uri = item.Value<string>("url");
                            newsitem.title = item.Value<string>("title");
                            newsitem.index = Convert.ToInt32(item.Value<string>("UniqueId"));
                            newsitem.isChinese = bool_IsChinese;
                            pan_flow.Children.Add(newsitem);

                            // Only the first child starts visible. The rest wait collapsed for the
                            // rotation to reveal them.
                            if (pan_flow.Children.Count == 1)
                            {
                                pan_flow.Children[0].Visibility = Visibility.Visible;
                            }
                            else
                            {
                                newsitem.Visibility = Visibility.Collapsed;
                            }
                        }

                        // At least one item was added, because the first entry passed the date
                        // check. The stored date becomes that first entry's day.
                        bool_newNews = true;
                        Registry.SetValue(reg_key_software, Constants.__REG_KEYNAME_NOTICE_NEWS_LAST_UPDATE__, Convert.ToDateTime(array_News[0].Value<string>("publishdate")).ToString("yyyyMMdd"), RegistryValueKind.String);
                    }
                    else
                    {

                        // Nothing is newer, so the array is emptied but kept non-null. Reload
                        // still records LastNews, and pan_flow stays empty.
                        this.array_News.Clear();
                    }
                }
            }
            else
            {
                // Fetches the model-specific and common FAQ lists, merges them newest first, and
                // then trims everything not newer than the stored date.
                DateTime time_last_faq = cfunction.ConvertDateTo_Tw(DateTime.ParseExact(Registry.GetValue(reg_key_software, Constants.__REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__, str_start_date).ToString(), "yyyyMMdd", culture));

                int removecount = 0;

                GetFAQ(GetResult(false), GetResult(false, true));

                if (array_FAQ.Count > 0)
                {

                    int allcount = array_FAQ.Count;
                    DateTime faq_time = Convert.ToDateTime(array_FAQ[0].Value<string>("publishdate"));
                    // The newest entry must be more than a day past the stored date to count,
                    // while the trim loop below cuts at the stored date itself.
                    if (faq_time > time_last_faq.AddDays(1))
                    {
                        foreach (JObject item in array_FAQ)
                        {
                            faq_time = Convert.ToDateTime(item.Value<string>("publishdate"));
                            if (faq_time <= time_last_faq)
                            {
                                // Worked example: [A, B, C, D] with C the first old entry gives
                                // removecount 2. The loop then removes index 2 twice, which takes
                                // out C and then D and leaves [A, B].
                                for (int y = 0; y < allcount - removecount; y++)
                                {
                                    this.array_FAQ[removecount].Remove();
                                }
                                break;
                            }
                            removecount++;
                        }

                        // When nothing passed the check, the flag stays false and the FAQ section
                        // is hidden, but array_FAQ keeps every entry.
                        bool_newFAQ = true;
                        Registry.SetValue(reg_key_software, Constants.__REG_KEYNAME_NOTICE_FAQ_LAST_UPDATE__, Convert.ToDateTime(array_FAQ[0].Value<string>("publishdate")).ToString("yyyyMMdd"), RegistryValueKind.String);
                        // Shows the newest FAQ title with its HTML entities decoded, and keeps its
                        // link in Tag for the click handler.
                        txt_FAQ_command.Text = (HttpUtility.HtmlDecode(array_FAQ[0].Value<string>("title")));
                        txt_FAQ_command.Tag = array_FAQ[0].Value<string>("url");
                        // Every entry carries a product FAQ list link; the newest entry's link is
                        // the one used by the "more FAQ" texts.
                        str_FAQ_list = array_FAQ[0].Value<string>("productFaqUrl");
                    }

                }
                Helpers.Log("Notice FAQ count:" + array_FAQ.Count.ToString());

            }
        }

        /// <summary>
        /// Merges the two FAQ responses into array_FAQ. A response that fails to parse counts as an
        /// empty list. When both are non-empty the entries are interleaved by publish date, newest
        /// first.
        /// </summary>
        private void GetFAQ(string modle_result, string common_result)
        {

            var model = new JArray();
            var common = new JArray();
            try
            {
                model = JsonConvert.DeserializeObject<JArray>(modle_result);
            }
            catch
            { }
            try
            {
                common = JsonConvert.DeserializeObject<JArray>(common_result);
            }
            catch { }

            // Ensures array_FAQ exists, so callers can read Count even when both lists are empty.
            if (array_FAQ == null)
            {
                array_FAQ = new JArray();
            }

            // When only one list has entries, that parsed array becomes array_FAQ as it is. When
            // both are empty, array_FAQ keeps its previous contents.
            if (model.Count > 0 && common.Count == 0)
            {
                array_FAQ = model;
            }
            else if (model.Count == 0 && common.Count > 0)
            {
                array_FAQ = common;
            }
            else if (model.Count > 0 && common.Count > 0)
            {
                // Runs once per entry in total. Each pass takes the head of whichever list has the
                // later date, and ties go to common. An exhausted list keeps the default start
                // date, so the other list always wins after that point.
                int allcount = model.Count + common.Count;
                for (int i = 0; i < allcount; i++)
                {
                    try
                    {
                        DateTime modelTime = DateTime.ParseExact(str_start_date, "yyyyMMdd", culture);
                        DateTime commonTime = DateTime.ParseExact(str_start_date, "yyyyMMdd", culture);
                        if (model.Count != 0)
                        {
                            modelTime = Convert.ToDateTime(model[0].Value<string>("publishdate"));
                        }
                        if (common.Count != 0)
                        {
                            commonTime = Convert.ToDateTime(common[0].Value<string>("publishdate"));
                        }
                        if (modelTime > commonTime)
                        {
                            array_FAQ.Add(model[0]);
                            model.RemoveAt(0);
                        }
                        else
                        {
                            array_FAQ.Add(common[0]);
                            common.RemoveAt(0);

                        }
                    }
                    catch
                    { }
                }

            }
            model = null;
            common = null;
        }

        /// <summary>
        /// Steps the news carousel when it holds at least two items. The timer path fades the
        /// current item out first. A button press skips the fade-out and swaps items at once.
        /// </summary>
        private void NextNews(bool Left, bool IsButtondown)
        {

            if (pan_flow.Children.Count >= 2)
            {
                bool_newsLeft = Left;
                if (!IsButtondown)
                {
                    // The next item is shown only when this fade-out completes, through
                    // Animation_news_out_Completed.
                    pan_flow.Children[int_News_children].BeginAnimation(OpacityProperty, Animation_news_out);
                }
                else
                {
                    Animation_news_out_Completed(null, null);
                }
            }
        }

        /// <summary>
        /// Hides the current item and moves the index with wraparound. For example, with 3 items,
        /// going left from 0 gives 2 and going right from 2 gives 0. The new item then fades in.
        /// </summary>
        private void Animation_news_out_Completed(object sender, EventArgs e)
        {
            pan_flow.Children[int_News_children].Visibility = Visibility.Collapsed;
            if (bool_newsLeft)
            {
                if (int_News_children == 0)
                {
                    int_News_children = pan_flow.Children.Count - 1;
                }
                else
                {
                    int_News_children--;
                }
            }
            else
            {
                if (int_News_children == pan_flow.Children.Count - 1)
                {
                    int_News_children = 0;
                }
                else
                {
                    int_News_children++;
                }
            }

            pan_flow.Children[int_News_children].Visibility = Visibility.Visible;
            pan_flow.Children[int_News_children].BeginAnimation(OpacityProperty, Animation_in);
        }
        /// <summary>
        /// Works like NextNews but counts array_FAQ entries, and swaps the text of a single
        /// TextBlock instead of showing a different child.
        /// </summary>
        private void NextFAQ(bool Left, bool IsButtondown)
        {
            if (array_FAQ.Count >= 2)
            {
                this.bool_faqsLeft = Left;
                if (!IsButtondown)
                {
                    txt_FAQ_command.BeginAnimation(OpacityProperty, Animation_faq_out);
                }
                else
                {
                    Animation_faq_out_Completed(null, null);
                }
            }
        }
        /// <summary>
        /// Hides the title, moves the FAQ index with the same wraparound as the news carousel, and
        /// loads that entry's decoded title and link before fading in.
        /// </summary>
        private void Animation_faq_out_Completed(object sender, EventArgs e)
        {
            txt_FAQ_command.Visibility = Visibility.Hidden;
            if (bool_faqsLeft)
            {
                if (int_FAQ_children == 0)
                {
                    int_FAQ_children = array_FAQ.Count - 1;
                }
                else
                {
                    int_FAQ_children--;
                }
            }
            else
            {
                if (int_FAQ_children == array_FAQ.Count - 1)
                {
                    int_FAQ_children = 0;
                }
                else
                {
                    int_FAQ_children++;
                }
            }

            txt_FAQ_command.Text = (HttpUtility.HtmlDecode(array_FAQ[int_FAQ_children].Value<string>("title")));
            txt_FAQ_command.Tag = array_FAQ[int_FAQ_children].Value<string>("url");
            txt_FAQ_command.Visibility = Visibility.Visible;
            txt_FAQ_command.BeginAnimation(OpacityProperty, Animation_in);
        }
        #region 主機板資訊
        /// <summary>
        /// Returns the Name of the first Win32_ComputerSystemProduct instance. Any WMI error
        /// returns an empty string instead of throwing.
        /// </summary>
        private string GetMarketingName()
        {
            String marketingname = "";
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystemProduct");
                foreach (ManagementObject baseBoard in searcher.Get())
                {
                    marketingname = Convert.ToString(baseBoard["Name"]);
                    break;
                }
            }
            catch
            {
            }
            return marketingname;
        }

        /// <summary>
        /// Returns true when the first Win32_ComputerSystem Manufacturer, lower-cased, contains any
        /// of the three listed strings. A failed query leaves it empty, so the result is false.
        /// </summary>
        private bool GetManufacturer()
        {
            string Manufacturer = "";
            string[] MS = new string[3] { "pelravel", "syvano", "syvano international co., ltd" };
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");
                foreach (ManagementObject MS_Computer in searcher.Get())
                {
                    Manufacturer = Convert.ToString(MS_Computer["Manufacturer"]);
                    break;
                }
            }
            catch
            {
            }

            foreach (string str in MS)
            {
                if (Manufacturer.ToLower().Contains(str))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 視窗點擊觸發
        /// <summary>
        /// Hovering over the panel pauses automatic rotation so the visible item stays put while
        /// the user reads it.
        /// </summary>
        private void Notification_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Leaving the panel resumes rotation, and the next tick comes a full interval later.
        /// </summary>
        private void Notification_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// Handles clicks on the image buttons by control name. Arrows restore the hover image and
        /// step immediately, the settings button launches the companion program with its settings
        /// argument, home opens the web site, and close shuts both windows.
        /// </summary>
        private void img_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image theLabel = (Image)sender;
            // This handler only acts when the left button is reported as released.
            if (e.LeftButton == MouseButtonState.Released)
            {
                switch (theLabel.Name)
                {
                    case "img_News_Left":
                        {
                            img_News_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "btn_left_hover.png" : "btn_left_hover_general.png");
                            NextNews(true, true);
                            break;
                        }
                    case "img_News_Right":
                        {
                            img_News_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "btn_right_hover.png" : "btn_right_hover_general.png");
                            NextNews(false, true);
                            break;
                        }
                    case "img_FAQ_Left":
                        {
                            img_FAQ_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "faq_btn_pre_hover.png" : "faq_btn_pre_hover_general.png");
                            NextFAQ(true, true);
                            break;
                        }
                    case "img_FAQ_Right":
                        {
                            img_FAQ_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "faq_btn_next_hover.png" : "faq_btn_next_hover_general.png");
                            NextFAQ(false, true);
                            break;
                        }
                    case "img_setting":
                        {
                            img_setting.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_setting_hover.png");
                            // Starts the companion executable by bare file name, so it is located
                            // the way Process.Start resolves relative names.
                            System.Diagnostics.Process.Start(Constants.__FN_EXE_FENDETIA__ + ".exe", Constants.__ARGUMENT_OPEN_TO_SETTINGS_TAB__);
                            break;
                        }
                    case "img_home":
                        {
                            img_home.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_home_hover.png");
                            System.Diagnostics.Process.Start("http://www.vendor.example/");
                            break;
                        }
                    case "img_close":
                        {
                            Close();

                            if (main_window != null)
                                main_window.Close();
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the hover image for the button under the mouse. The arrow buttons pick gaming or
        /// general artwork from bool_IsGaming, and the other buttons have a single hover image.
        /// </summary>
        private void img_MouseEnter(object sender, MouseEventArgs e)
        {
            Image theLabel = (Image)sender;
            switch (theLabel.Name)
            {
                case "img_News_Left":
                    {
                        img_News_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "btn_left_hover.png" : "btn_left_hover_general.png");
                        break;
                    }
                case "img_News_Right":
                    {
                        img_News_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "btn_right_hover.png" : "btn_right_hover_general.png");
                        break;
                    }
                case "img_setting":
                    {
                        img_setting.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_setting_hover.png");
                        break;
                    }
                case "img_home":
                    {
                        img_home.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_home_hover.png");

                        break;
                    }
                case "img_close":
                    {
                        img_close.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_close_hover.png");
                        break;
                    }
                case "img_FAQ_Left":
                    {
                        img_FAQ_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "faq_btn_pre_hover.png" : "faq_btn_pre_hover_general.png");
                        break;
                    }
                case "img_FAQ_Right":
                    {
                        img_FAQ_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", bool_IsGaming ? "faq_btn_next_hover.png" : "faq_btn_next_hover_general.png");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Restores each button's normal image. These normal images are the same for both themes.
        /// </summary>
        private void img_MouseLeave(object sender, MouseEventArgs e)
        {
            Image theLabel = (Image)sender;
            switch (theLabel.Name)
            {
                case "img_News_Left":
                    {
                        img_News_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_left_normal.png");
                        break;
                    }
                case "img_News_Right":
                    {
                        img_News_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_right_normal.png");
                        break;
                    }
                case "img_setting":
                    {
                        img_setting.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_setting_normal.png");
                        break;
                    }
                case "img_home":
                    {
                        img_home.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_home_normal.png");
                        break;
                    }
                case "img_close":
                    {
                        img_close.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_close_normal.png");
                        break;
                    }
                case "img_FAQ_Left":
                    {
                        img_FAQ_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "faq_btn_pre_normal.png");
                        break;
                    }
                case "img_FAQ_Right":
                    {
                        img_FAQ_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "faq_btn_next_normal.png");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the pressed image while the button is held. The matching release handler then puts
        /// the hover image back.
        /// </summary>
        private void img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image theLabel = (Image)sender;
            switch (theLabel.Name)
            {
                case "img_News_Left":
                    {
                        img_News_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_left_press.png");
                        break;
                    }
                case "img_News_Right":
                    {
                        img_News_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_right_press.png");
                        break;
                    }
                case "img_setting":
                    {
                        img_setting.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_setting_press.png");
                        break;
                    }
                case "img_home":
                    {
                        img_home.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_home_press.png");
                        break;
                    }
                case "img_close":
                    {
                        img_close.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "btn_close_press.png");
                        break;
                    }
                case "img_FAQ_Left":
                    {
                        img_FAQ_Left.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "faq_btn_pre_press.png");
                        break;
                    }
                case "img_FAQ_Right":
                    {
                        img_FAQ_Right.Source = cfunction.GetImageSource("PELRAVEL Notification", "Image", "faq_btn_next_press.png");
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

        #region TextBlock觸發
        /// <summary>
        /// Highlights a text link on hover, in red for the gaming theme and blue otherwise.
        /// </summary>
        private void txt_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock theLabel = (TextBlock)sender;
            switch (theLabel.Name)
            {
                case "txt_FAQ_command":
                    {
                        txt_FAQ_command.Foreground = (Brush)new BrushConverter().ConvertFrom(bool_IsGaming ? "#EE0011" : "#00A4FF");
                        break;
                    }
                case "txt_Update_command":
                    {
                        txt_Update_command.Foreground = (Brush)new BrushConverter().ConvertFrom(bool_IsGaming ? "#EE0011" : "#00A4FF");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the link text to white when the mouse leaves.
        /// </summary>
        private void txt_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock theLabel = (TextBlock)sender;
            switch (theLabel.Name)
            {
                case "txt_FAQ_command":
                    {
                        txt_FAQ_command.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                        break;
                    }
                case "txt_Update_command":
                    {
                        txt_Update_command.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Pressing a text link turns it red, whichever theme is active.
        /// </summary>
        private void txt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock theLabel = (TextBlock)sender;
            switch (theLabel.Name)
            {
                case "txt_FAQ_command":
                    {
                        txt_FAQ_command.Foreground = (Brush)new BrushConverter().ConvertFrom("#EE0011");
                        break;
                    }
                case "txt_Update_command":
                    {
                        txt_Update_command.Foreground = (Brush)new BrushConverter().ConvertFrom("#EE0011");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the target of the clicked text. The FAQ header and "more" texts open the product
        /// FAQ list, the FAQ title opens the link kept in its Tag, the update text launches the
        /// companion program with the new-update argument, and the news title opens the link of the
        /// visible item.
        /// </summary>
        private void txt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock theLabel = (TextBlock)sender;
            switch (theLabel.Name)
            {
                case "txt_FAQ":
                case "txt_linkmoreFAQ":
                    {
                        OpenWebPage(str_FAQ_list);
                        break;
                    }
                case "txt_FAQ_command":
                    {
                        OpenWebPage(txt_FAQ_command.Tag.ToString());
                        txt_FAQ_command.Foreground = (Brush)new BrushConverter().ConvertFrom("#EE0011");
                        break;
                    }
                case "txt_Update_command":
                    {
                        System.Diagnostics.Process.Start(Constants.__FN_EXE_FENDETIA__ + ".exe", Constants.__ARGUMENT_NEW_UPDATE__);
                        txt_Update_command.Foreground = (Brush)new BrushConverter().ConvertFrom("#EE0011");
                        break;
                    }
                case "txt_News_title":
                    {
                        // int_News_children indexes array_News directly, because pan_flow children
                        // were added in the same order as the array.
                        OpenWebPage(array_News[int_News_children].Value<string>("url"));
                        break;
                    }
                default:
                    break;
            }


        }

        /// <summary>
        /// Opens the URL in the default browser only when it is an absolute http or https address.
        /// Anything else, including an empty string, is silently ignored.
        /// </summary>
        private void OpenWebPage(string url)
        {
            Uri link;
            if (Uri.TryCreate(url, UriKind.Absolute, out link)
                && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(link.AbsoluteUri);
            }
        }
        #endregion

    }
}
