/*
 * Shows a message with either a single OK button or an OK/Later pair and records in messageType
 * which button closed the window. The constructor sizes the window like CheckCallCenterWindow,
 * resizes it on system preference changes until closing, and wires both OK buttons to one handler.
 * Clicking the detail text block lifts the message height limit. The download text block opens the
 * DataContext's DownloadURL with the default handler when it is an absolute http or https address.
 */
namespace FendeTia {
    using System;
    using System.Windows;
    using System.Diagnostics;
    using System.Windows.Input;
    /// <summary>
    /// MessageboxWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public double Windows_Left {
            get { return this.windows_Left; }
            set { windows_Left = value; }
        }
        /// <summary>
        /// Set to Ok by either OK button and to Later by btn_Later; it stays unchanged if the
        /// window is closed another way.
        /// </summary>
        public MainWindow.MessageReturnType messageType {
            get { return this.MRT; }
            set { MRT = value; }
        }

        private double windows_Left;
        private MainWindow.MessageReturnType MRT;
        
        public MessageBoxWindow() {
            InitializeComponent();            
            SizeChange();
            // A static event: it is unsubscribed on Closed, relying on delegate equality for the
            // same method and target.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
            this.Closed += (s, e) => Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
            btnOnly_OK.Click += new RoutedEventHandler(this.btnOnly_OK_Click);
            btn_Later.Click += new RoutedEventHandler(this.btn_Later_Click);
            // Both OK buttons share one handler, so each records Ok.
            btn_OK.Click += new RoutedEventHandler(this.btnOnly_OK_Click);
            uxDeatalTextBlock.MouseDown += new MouseButtonEventHandler(this.uxDeatalTextBlock_MouseDown);
            uxDownloadPageTB.MouseDown += new MouseButtonEventHandler(this.uxDownloadPageTB_MouseDown);
        }

        private void uxDownloadPageTB_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Uri downloadUri;
            // Relative or malformed text and other schemes are ignored, and nothing is launched.
            if (Uri.TryCreate(((General.DataSet)DataContext).DownloadURL, UriKind.Absolute, out downloadUri)
                && (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(downloadUri.AbsoluteUri);
            }
        }

        private void uxDeatalTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Removes the height cap so the whole message shows, and hides the link, so this runs
            // once per window.
            uxMessageText_TB.MaxHeight = double.MaxValue;
            uxMessageText_TB.Cursor = Cursors.Arrow;
            uxDeatalTextBlock.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void btn_Later_Click(object sender, RoutedEventArgs e) {
            MRT = MainWindow.MessageReturnType.Later;
            Close();
        }
        private void btnOnly_OK_Click(object sender, RoutedEventArgs e) {
            MRT = MainWindow.MessageReturnType.Ok;
            Close();
        }
        private void SystemEvents_UserPreferenceChanged(object sender,Microsoft.Win32.UserPreferenceChangedEventArgs e) {
            SizeChange();
        }

        /// <summary>
        /// Public so an owner can close the window from outside; MRT is not changed.
        /// </summary>
        public void WindowClose() {
            Close();
        }

        /// <summary>
        /// The text is set first, so it updates even for values the switch ignores. OnlyOK and Ok
        /// produce the same single-button layout, while OkAndLater shows the pair instead.
        /// </summary>
        public void ShowMessageBox(string msg, MainWindow.MessageType mt)
        {
            uxMessageText_TB.Text = msg;
            switch (mt)
            {
                case MainWindow.MessageType.OnlyOK:
                    uxMessageBoxCanvas.Visibility = System.Windows.Visibility.Visible;
                    btnOnly_OK.Visibility = System.Windows.Visibility.Visible;
                    uxOkAndLaterGrid.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case MainWindow.MessageType.Ok:
                    uxMessageBoxCanvas.Visibility = System.Windows.Visibility.Visible;
                    btnOnly_OK.Visibility = System.Windows.Visibility.Visible;
                    uxOkAndLaterGrid.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case MainWindow.MessageType.OkAndLater:
                    uxMessageBoxCanvas.Visibility = System.Windows.Visibility.Visible;
                    btnOnly_OK.Visibility = System.Windows.Visibility.Hidden;
                    uxOkAndLaterGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same sizing as CheckCallCenterWindow: 62.5% of the WPF-reported primary screen size in
        /// each direction.
        /// </summary>
        private void SizeChange() {
            double ScreenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            double ScreenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            double SystemScreenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            double SystemScreenHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
            double ratioWidth = ScreenWidth / SystemScreenWidth;
            double ratioHeight = ScreenHeight / SystemScreenHeight;
            this.Width = 1200.0 * (ScreenWidth / 1920.0) / ratioWidth;
            this.Height = 675.0 * (ScreenHeight / 1080.0) / ratioHeight;
        }
    }
}
