using System.Windows;
using FendeTia.UserControls;
using General;

namespace FendeTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variable declaration
        public enum MessageReturnType
        {
            Later,
            Ok
        }

        public enum MessageType
        {
            Ok,
            OkAndLater,
            OnlyOK,
            Input,
            Input_error,
            Scanning,
            Sending
        }
        #endregion

        public MainWindow()
        {
            // The tabs cast their DataContext to a DataSet when they load.
            DataContext = new DataSet();

            InitializeComponent();

            uxSystemInfoTab.Content = new Tab_SystemInfo(this);
        }

        /// <summary>
        /// Shows or hides the busy overlay while a tab scans or sends.
        /// </summary>
        public void ShowMessageBox(string msg, MessageType mt, bool show)
        {
            uxBusyText.Text = (mt == MessageType.Sending) ? "Sending..." : "Scanning...";
            uxBusyGrid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
