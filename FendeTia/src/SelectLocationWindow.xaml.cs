/*
 * Lets the user pick a customer-service country from a JSON list and stores the choice in the
 * application settings. The constructor builds one radio button per country and puts it in one of
 * five region panels. It then adds an "Other" button to each panel and selects the tab of the
 * country already saved in settings. Each button's callback writes the two public fields, and OK
 * or Close then settles their final values. The window is sized from the primary screen, and it is
 * sized again whenever the user changes system preferences.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using FendeTia.UserControls;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using General;

namespace FendeTia
{
    /// <summary>
    /// Interaction logic for SelectLocationWindow.xaml
    /// </summary>
    public partial class SelectLocationWindow : Window
    {
        /// <summary>
        /// Signature for callbacks that report a country code and its display name.
        /// </summary>
        public delegate void ReturnValueDelegate(string Country, string CountryName);

        /// <summary>
        /// Current selection, read by the caller after the window closes; it stays "Global" until a
        /// button reports a choice.
        /// </summary>
        public string str_SelectCountry = "Global" ;
        public string str_SelectOriginalCountryName = "Global";

        /// <summary>
        /// Subscribed to every radio button's ReturnValueCallback, so the most recent callback
        /// overwrites both fields.
        /// </summary>
        private void SetReturnValueCallbackFun(string Country, string CountryName)
        {
            str_SelectCountry = Country;
            str_SelectOriginalCountryName = CountryName;
        }

        public SelectLocationWindow(string str_AllLocationJsonString)
        {
            InitializeComponent();

            // Set event handler when Windows is change
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
            // SystemEvents is static, so the handler would keep this window referenced after
            // closing unless it is removed here.
            this.Closed += (s, e) => SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
            SizeChange();

            btn_OK.Click += Btn_OK_Click;
            btn_Close.Click += Btn_Close_Click;

            // Defaults to the first tab; the region switch below moves the tab only if a saved
            // country is found.
            lv_tabs.SelectedIndex = 0;

            // Any parse or cast failure, such as an array element that is not a JSON object, is
            // swallowed. The window then keeps only the buttons added before the failure.
            try
            {
                if (General.MultiLang.GetCurrentUILanguageResourceName() == "Resource_ru")
                {
                    //ru-RU TextBlock.FontSize TO 20
                    txt_title.FontSize = 20;
                }

                // Parse Json
                JArray DownloadJsonArray = null;
                DownloadJsonArray = JsonConvert.DeserializeObject<JArray>(str_AllLocationJsonString);

                if ( DownloadJsonArray != null)
                {
                    if (DownloadJsonArray.Count > 0)
                    {
                        foreach (JObject item in DownloadJsonArray)
                        {
                            // Entries named "Global" are skipped because each tab gets its own
                            // "Other" button that carries the "Global" tag.
                            if (item.Value<string>("Original Country Name") != "Global")
                            {
                                UC_LocationRadioButton LocationRadioButton = new UC_LocationRadioButton();
                                // The radio button's Content holds the display name and its Tag
                                // holds the country code.
                                LocationRadioButton.ReturnValueCallback += SetReturnValueCallbackFun;

                                //set Value
                                LocationRadioButton.radio_button.Content = item.Value<string>("Original Country Name");
                                LocationRadioButton.radio_button.Tag = item.Value<string>("Country");

                                // 判斷是否為之前有選取的地區
                                if (FendeTia.Properties.Settings.Default.CustomerServiceCountry == item.Value<string>("Country"))
                                {
                                    LocationRadioButton.radio_button.IsChecked = true;
                                }


                                // Maps each region string to a tab index and panel: Asia / Oceania
                                // to 0, North America to 1, Latin America to 2, Middle East to 3,
                                // Europe to 4. A region that matches no case creates a button but
                                // adds it to no panel.
                                switch (item.Value<string>("Region"))
                                {
                                    case "Asia / Oceania":

                                        // 判斷Focus
                                        if (LocationRadioButton.radio_button.IsChecked == true)
                                        {
                                            lv_tabs.SelectedIndex = 0;
                                        }

                                        WP_Asia.Children.Add(LocationRadioButton);
                                        break;

                                    case "North America":

                                        // 判斷Focus
                                        if (LocationRadioButton.radio_button.IsChecked == true)
                                        {
                                            lv_tabs.SelectedIndex = 1;
                                        }

                                        WP_North_America.Children.Add(LocationRadioButton);
                                        break;

                                    case "Latin America":

                                        // 判斷Focus
                                        if (LocationRadioButton.radio_button.IsChecked == true)
                                        {
                                            lv_tabs.SelectedIndex = 2;
                                        }

                                        WP_Latin_America.Children.Add(LocationRadioButton);
                                        break;

                                    case "Middle East":
                                        // 判斷Focus
                                        if (LocationRadioButton.radio_button.IsChecked == true)
                                        {
                                            lv_tabs.SelectedIndex = 3;
                                        }

                                        WP_Middle_East.Children.Add(LocationRadioButton);
                                        break;

                                    case "Europe":

                                        // 判斷Focus
                                        if (LocationRadioButton.radio_button.IsChecked == true)
                                        {
                                            lv_tabs.SelectedIndex = 4;
                                        }

                                        WP_Europe.Children.Add(LocationRadioButton);
                                        break;
                                        
                                }

                            }
                            
                            
                        }



                        // 繞進每個頁籤添加一個other
                        for (int i = 0; i < 5; i++)
                        {
                            // Runs only when the array is non-empty. It appends the fallback
                            // button last in each of the five panels, in the same index order as
                            // the region switch.
                            UC_LocationRadioButton LocationRadioButton = new UC_LocationRadioButton();
                            LocationRadioButton.ReturnValueCallback += SetReturnValueCallbackFun;

                            //set Value
                            LocationRadioButton.radio_button.Content = ("Other");
                            LocationRadioButton.radio_button.Tag = ("Global");

                            switch ( i)
                            {
                                case 0:
                                    WP_Asia.Children.Add(LocationRadioButton);
                                    break;
                                case 1:
                                    WP_North_America.Children.Add(LocationRadioButton);
                                    break;
                                case 2:
                                    WP_Latin_America.Children.Add(LocationRadioButton);
                                    break;
                                case 3:
                                    WP_Middle_East.Children.Add(LocationRadioButton);
                                    break;
                                case 4:
                                    WP_Europe.Children.Add(LocationRadioButton);
                                    break;
                            }

                        }



                    }

                }


            }
            catch
            {
            }


        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // The fallback buttons show "Other", so any "Other" inside the stored name is
            // rewritten to "Global" before it is saved.
            str_SelectOriginalCountryName = str_SelectOriginalCountryName.Replace("Other", "Global");

            // Only assigns the settings in memory; nothing here persists them.
            FendeTia.Properties.Settings.Default.CustomerServiceCountry = str_SelectCountry;
            FendeTia.Properties.Settings.Default.CustomerServiceCountryName = str_SelectOriginalCountryName;

            this.Close();

        }


        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {

            // Cancelling discards whatever the callbacks wrote and restores the values saved in
            // settings, so the caller reads the previous choice.
            str_SelectOriginalCountryName = FendeTia.Properties.Settings.Default.CustomerServiceCountryName;
            str_SelectCountry = FendeTia.Properties.Settings.Default.CustomerServiceCountry;

            this.Close();

        }

        # region 通知介面大小修改


        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            SizeChange();
        }

        /// <summary>
        /// Sets the window to 1200/1920 of the primary screen's width and 675/1080 of its height.
        /// Screen.PrimaryScreen gives physical pixels and SystemParameters gives device-independent
        /// units, so their ratio is the display scaling. For example, a 1920-pixel-wide screen at
        /// 150% scaling reports 1280 units and a factor of 1.5. The width then becomes 1200 × 1 /
        /// 1.5 = 800 units, which is 1200 physical pixels.
        /// </summary>
        private void SizeChange()
        {

            //-----調整Windows解析度時呼叫-----
            double real_full_screen_width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            double real_full_screen_height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

            double cur_full_screen_width = System.Windows.SystemParameters.PrimaryScreenWidth;
            double cur_full_screen_height = System.Windows.SystemParameters.PrimaryScreenHeight;

            double resize_factor_width = real_full_screen_width / cur_full_screen_width;

            this.Width = (1200 * (real_full_screen_width / 1920)) / resize_factor_width;


            double resize_factor_height = (real_full_screen_height / cur_full_screen_height);

            this.Height = (675 * (real_full_screen_height / 1080)) / resize_factor_height;

        }



        #endregion

        private void lv_tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Only the previously selected tab is disabled at any time, so re-enabling the first
            // disabled item is enough to restore it.
            foreach (ListBoxItem item in lv_tabs.Items)
            {
                if (item.IsEnabled == false)
                {
                    item.IsEnabled = true;
                    break;
                }
            }

            // The newly selected tab is disabled so it cannot be clicked again while it is active.
            int index = lv_tabs.SelectedIndex;
            (lv_tabs.Items[index] as ListBoxItem).IsEnabled = false;


            // Hides all five panels and then shows only the panel whose index matches the selected
            // tab.
            WP_Asia.Visibility = WP_North_America.Visibility = WP_Latin_America.Visibility =  WP_Middle_East.Visibility = WP_Europe.Visibility = Visibility.Hidden;

            switch (index)
            {
                case 0:
                    WP_Asia.Visibility = Visibility.Visible;
                    break;
                case 1:
                    WP_North_America.Visibility = Visibility.Visible;
                    break;
                case 2:
                    WP_Latin_America.Visibility = Visibility.Visible;
                    break;
                case 3:
                    WP_Middle_East.Visibility = Visibility.Visible;
                    break;
                case 4:
                    WP_Europe.Visibility = Visibility.Visible;
                    break;
            }

        }
    }
}
