/*
 * Shows a modal update prompt with either one OK button or OK and Later buttons. It records which
 * button closed it in messageType, which the caller reads after ShowDialog returns. The window can
 * be dragged by its main grid, and it resizes itself to the primary screen whenever user
 * preferences change. The handler for that system event is removed when the window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media.Animation;


namespace GalleLix
{
    /// <summary>
    /// Interaction logic for MessageBoxWindow.xaml
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        /// <summary>
        /// Because the value starts as Stop, a dialog closed without either button reports Stop.
        /// </summary>
        private MainWindow.MessageReturnType MRT = MainWindow.MessageReturnType.Stop;
        public MainWindow.MessageReturnType messageType
        {
            get { return MRT; }
            set { MRT = value; }
        }


        public MessageBoxWindow()
        {
            InitializeComponent();
            btnOnly_OK.Click += btnOnly_OK_Click;
            btn_Later.Click += btn_Later_Click;
            // Both OK buttons share one handler, so each returns Ok.
            btn_OK.Click += btnOnly_OK_Click;

            Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            // SystemEvents is static and would keep this window referenced after it closes. The
            // lambda removes the same handler on Closed.
            this.Closed += (s, e) => Microsoft.Win32.SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;

            uxMainGrid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(uxMainGrid_MouseLeftButtonDown);
        }

        private void uxMainGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            try
            {
                // DragMove throws if the button is already released, and the empty catch absorbs
                // that.
                this.DragMove();
            }
            catch { }
        }


        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            SizeChange();
        }

        #region Message dialogue
        private void btn_Later_Click(object sender, RoutedEventArgs e)
        {
            MRT = MainWindow.MessageReturnType.Later;
            this.Close();
        }

        private void btnOnly_OK_Click(object sender, RoutedEventArgs e)
        {
            MRT = MainWindow.MessageReturnType.Ok;
            this.Close();
        }

        public void ShowMessageBox(string Title_msg, string msg, MainWindow.MessageType mt, bool isShowRebootIcon)
        {
            // Passing false leaves the icons as they are, so once the reboot icon is shown, later
            // calls do not hide it.
            if (isShowRebootIcon)
            {
                RebootIcon.Visibility = Visibility.Visible;
                NormalIcon.Visibility = Visibility.Hidden;
            }

            uxMessageText_TB.Text = Title_msg;
            uxContentText_TB.Text = msg;

            // Only Ok and OkAndLater change the buttons. Scanning just sets the text and keeps the
            // current layout.
            switch (mt)
            {
                case MainWindow.MessageType.Ok:
                    btnOnly_OK.Visibility = Visibility.Visible;
                    uxOkAndLaterGrid.Visibility = Visibility.Collapsed;
                    break;
                case MainWindow.MessageType.OkAndLater:
                    btnOnly_OK.Visibility = Visibility.Collapsed;
                    uxOkAndLaterGrid.Visibility = Visibility.Visible;
                    break;
                default: break;
            }
        }
        #endregion
      

        private void SizeChange()
        {
            double ScreenPhyWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            double ScreenPhyHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            double ScreenLogWidth = SystemParameters.PrimaryScreenWidth;
            double ScreenLogHeight = SystemParameters.PrimaryScreenHeight;
            double RatioX = ScreenPhyWidth / ScreenLogWidth;
            double RatioY = ScreenPhyHeight / ScreenLogHeight;
            // Uses the same sizing as the main window: 658 by 353 on a 1920 by 1080 design,
            // converted to WPF units by the physical-to-logical screen ratio.
            this.Width = 658 * (ScreenPhyWidth / 1920) / RatioX;
            this.Height = 353 * (ScreenPhyHeight / 1080) / RatioY;
        }
    }
}
