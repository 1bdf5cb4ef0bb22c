/*
 * Builds a help tab whose buttons and clickable text blocks open web pages, logging each action
 * before it opens anything. The constructor reads the current UI language resource name once into
 * a field. It uses that name to collapse one of the two video-channel buttons. Later click
 * handlers compare the same field to choose a regional page. The Loaded handler stores the tab's
 * DataContext as a DataSet.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using General;
using System.Diagnostics;
using System.Windows.Input;
using System;

namespace FendeTia.UserControls
{
    /// <summary>
    /// Tab_OnlineHelp.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_OnlineHelp : UserControl, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name. The event is copied into a local
        /// first, so a subscriber removed after the null check cannot leave a null delegate to be
        /// invoked.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Holds a language resource name such as "Resource_zh-TW" or "Resource_zh-CN". It is set
        /// once in the constructor and only read afterwards, so a language change after
        /// construction does not change which pages open.
        /// </summary>
        private string m_sCurrentLang = "";

        private DataSet m_dataset_InOnlineHelp = null;

        public Tab_OnlineHelp()
        {
            InitializeComponent();
            Helpers.Log("Loading OnlineHelp tab.");

            // get language resource that user is using
            m_sCurrentLang = MultiLang.GetCurrentUILanguageResourceName();
            // Exactly one video button stays visible: the zh-CN resource collapses the Youtube
            // button, and every other language collapses the Youku button. Collapsed also frees
            // the button's layout space.
            if (m_sCurrentLang.Equals("Resource_zh-CN",
                                      StringComparison.OrdinalIgnoreCase))
            {
                // cn ver. hide Youtube button
                uxYoutubeBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                // global ver., hide Youku button
                uxYoukuBtn.Visibility = Visibility.Collapsed;
            }
        }

        private void UC_Tab_OnlineHelp_Loaded(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Loaded OnlineHelp tab.");

            // If DataContext is null, the cast leaves the field null.
            m_dataset_InOnlineHelp = (DataSet)this.DataContext;
        }

        private void uxMSIbtn_Click(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Open PELRAVEL website.");

            // Passing a URL to Process.Start relies on shell execution, which opens it in the
            // default browser.
            Process.Start("http://www.vendor.example/index.php");
        }

        private void uxFacebookBtn_Click(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Open PELRAVEL facebook group.");

            Process.Start("https://www.facebook.com/examplegaming?fref=ts ");
        }

        private void uxYoutubeBtn_Click(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Open PELRAVEL youtube channel.");

            Process.Start("https://www.youtube.com/user/ExampleGamingGlobal");
        }

        private void uxYoukuBtn_Click(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Open PELRAVEL youku channel.");

            Process.Start("http://i.youku.com/u/EXAMPLE_CHANNEL");
        }

        private void btn_pelravelForum_Click(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Open PELRAVEL Forum.");
            
            // The comparison ignores case, so "resource_ZH-TW" also selects the Traditional
            // Chinese forum. Any resource other than the two Chinese ones falls through to the
            // English forum.
            if (m_sCurrentLang.Equals("Resource_zh-TW",
                                      StringComparison.OrdinalIgnoreCase))
            {
                Process.Start("http://forum-tc.vendor.example/");
            }
            else if (m_sCurrentLang.Equals("Resource_zh-CN",
                                           StringComparison.OrdinalIgnoreCase))
            {
                Process.Start("https://forum-sc.vendor.example/");
            }
            else
            {
                Process.Start("http://forum-en.vendor.example/");
            }
        }

        private void btn_askQuestion_Click(object sender, RoutedEventArgs e)
        {
            Helpers.Log("Open register page.");

            Process.Start("https://register.vendor.example/");
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Helpers.Log("Open PELRAVEL warranty information page.");
            
            // This handler fires on a text block's left mouse click, not a button. It uses the
            // same three-way choice as the forum button: zh-TW, then zh-CN, then a fallback for
            // every other resource.
            if (m_sCurrentLang.Equals("Resource_zh-TW",
                                      StringComparison.OrdinalIgnoreCase))
            {
                Process.Start("http://tw.vendor.example/page/warranty/#w-nb");
            }
            else if (m_sCurrentLang.Equals("Resource_zh-CN",
                                           StringComparison.OrdinalIgnoreCase))
            {
                Process.Start("http://cn.vendor.example/page/warranty/");
            }
            else
            {
                Process.Start("http://www.vendor.example/page/warranty/#w-nb");
            }
        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Helpers.Log("Open PELRAVEL service location list page.");
            
            // Picks the service location page from the language read at construction. Every
            // language other than the two Chinese ones gets the global page.
            if (m_sCurrentLang.Equals("Resource_zh-TW",
                                      StringComparison.OrdinalIgnoreCase))
            {
                Process.Start("http://tw.vendor.example/service/wheretobuy");
            }
            else if(m_sCurrentLang.Equals("Resource_zh-CN",
                                      StringComparison.OrdinalIgnoreCase))
            {
                Process.Start("http://cn.vendor.example/page/service-location-cn");
            }
            else
            {
                Process.Start("http://www.vendor.example/page/service-location");
            }
        }
    }
}
