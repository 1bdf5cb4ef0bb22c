/*
 * Collects a five-box code, checks the last box against a check digit computed from the first
 * four, and reports the outcome through messageType, which callers can read after the window
 * closes. The constructor sizes the window to the primary screen, wires the three buttons and
 * keeps the size in step with system preference changes until the window closes. Focus moves from
 * box to box as each is filled, and each box is emptied when it gets focus. The OK button is
 * enabled only when box five is typed into while the other four are filled. MessageType switches
 * between the input layout, the sent layout and the red error marking.
 */
namespace FendeTia {
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Input;
    using System.Diagnostics;
    /// <summary>
    /// CheckCallCenterWindow.xaml 的互動邏輯
    /// </summary>
    public partial class CheckCallCenterWindow : Window
    {
        /// <summary>
        /// Set to Later by btn_Later_Click and to Ok by a successful btn_OK_Click; btnOnly_OK_Click
        /// closes without changing it.
        /// </summary>
        public MainWindow.MessageReturnType messageType {
            get { return this.MRT; }
            set { MRT = value; }
        }
        
        private MainWindow.MessageReturnType MRT;


        /// <summary>
        /// Holds the four-digit number followed by the check digit as text, e.g. "12348", and is
        /// assigned only after the check digit matches.
        /// </summary>
        public string str_token = "";
        public CheckCallCenterWindow() 
        {
            InitializeComponent();
            SizeChange();
            // System preference changes rerun SizeChange. The event is static, so the handler is
            // removed on Closed; removing a newly created delegate works because delegates for the
            // same method and target compare equal.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
            this.Closed += (s, e) => Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(this.SystemEvents_UserPreferenceChanged);
            btnOnly_OK.Click += new RoutedEventHandler(this.btnOnly_OK_Click);
            btn_Later.Click += new RoutedEventHandler(this.btn_Later_Click);
            btn_OK.Click += new RoutedEventHandler(this.btn_OK_Click);
            txt_input_1.Focus();
            // Stays disabled until txt_TextChanged sees box five typed into with all five boxes
            // filled.
            btn_OK.IsEnabled = false;
        }

        /// <summary>
        /// Input shows the entry grid with OK and Later, and OnlyOK swaps in the sent grid with the
        /// single button. Input_error leaves the grids as they are, outlines all five boxes in red
        /// and replaces SP_CallCenter_1 with SP_CallCenter_2. Other enum values change nothing.
        /// </summary>
        public void MessageType(MainWindow.MessageType mt)
        {
            switch (mt)
            {
                case MainWindow.MessageType.Input:
                    grid_input.Visibility = System.Windows.Visibility.Visible;
                    uxOkAndLaterGrid.Visibility = System.Windows.Visibility.Visible;
                    btnOnly_OK.Visibility = System.Windows.Visibility.Hidden;
                    grid_sended.Visibility = System.Windows.Visibility.Hidden;
                break;
                case MainWindow.MessageType.OnlyOK:
                    grid_input.Visibility = System.Windows.Visibility.Hidden;
                    uxOkAndLaterGrid.Visibility = System.Windows.Visibility.Hidden;
                    btnOnly_OK.Visibility = System.Windows.Visibility.Visible;
                    grid_sended.Visibility = System.Windows.Visibility.Visible;
                break;
                case MainWindow.MessageType.Input_error:
                    txt_input_1.BorderBrush = Brushes.Red;
                    txt_input_2.BorderBrush = Brushes.Red;
                    txt_input_3.BorderBrush = Brushes.Red;
                    txt_input_4.BorderBrush = Brushes.Red;
                    txt_input_5.BorderBrush = Brushes.Red;
                    SP_CallCenter_1.Visibility = System.Windows.Visibility.Hidden;
                    SP_CallCenter_2.Visibility = System.Windows.Visibility.Visible;
                break;
            }
        }

        /// <summary>
        /// Closes without touching MRT, so messageType keeps whatever was last assigned.
        /// </summary>
        private void btnOnly_OK_Click(object sender,RoutedEventArgs e)
        {
            Close();
        }

        private void btn_Later_Click(object sender, RoutedEventArgs e) {
            MRT = MainWindow.MessageReturnType.Later;
            Close();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {

            try {
                // The four boxes are joined as text before parsing, so "1", "2", "3", "4" give
                // 1234; letters or empty text make ToInt32 throw, which the catch turns into
                // Input_error. Leading zeros are lost, so "0123" parses to 123 and GetFullNumber
                // returns -1.
                int number = Convert.ToInt32(txt_input_1.Text + txt_input_2.Text + txt_input_3.Text + txt_input_4.Text);
                if (txt_input_5.Text == GetFullNumber(number).ToString())
                {
                    // An int plus a string concatenates: 1234 and "8" give "12348".
                    str_token = number + txt_input_5.Text;
                    // A token equal to the stored OldCRCValue is rejected like a wrong digit; only
                    // a different one closes the window with Ok.
                    if (Properties.Settings.Default.OldCRCValue != Convert.ToInt32(str_token))
                    {
                        MRT = MainWindow.MessageReturnType.Ok;
                        Close();
                    }
                    else
                    {
                        MessageType(MainWindow.MessageType.Input_error);
                    }
                }
                else
                {
                    MessageType(MainWindow.MessageType.Input_error);
                }
            }
            catch
            {
                MessageType(MainWindow.MessageType.Input_error);
            }
        }


        private void SystemEvents_UserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            SizeChange();
        }

        private void SizeChange()
        {
            // Screen bounds come from Windows Forms and the other pair from WPF's
            // SystemParameters; each ratio is their quotient for that axis.
            double ScreenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            double ScreenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            double SystemScreenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            double SystemScreenHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
            double ratioWidth = ScreenWidth / SystemScreenWidth;
            double ratioHeight = ScreenHeight / SystemScreenHeight;
            // ScreenWidth cancels out, so Width is 1200/1920 of
            // SystemParameters.PrimaryScreenWidth: with bounds of 3840 and a reported 2560, the
            // ratio is 1.5 and Width = 1200 * 2 / 1.5 = 1600, i.e. 62.5%. Height works the same
            // way at 675/1080, also 62.5%.
            this.Width = 1200.0 * (ScreenWidth / 1920.0) / ratioWidth;
            this.Height = 675.0 * (ScreenHeight / 1080.0) / ratioHeight;
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Exceptions, such as a null tBox when the sender isn't a TextBox, are swallowed,
            // leaving focus and the button as they were at that point.
            try
            {
                // Any empty box disables OK; this also runs when txt_GotFocus clears a box.
                if (txt_input_1.Text == "" || txt_input_2.Text == "" || txt_input_3.Text == "" || txt_input_4.Text == "" || txt_input_5.Text == "")
                {
                    btn_OK.IsEnabled = false;
                }
                TextBox tBox = sender as TextBox;
                // Only ASCII letters and digits pass. An empty box, as cleared on focus, keeps the
                // focus.
                if(tBox.Text != "" && IsNumandEG(tBox.Text))
                {
                    // Boxes one to four hand focus to the next box, and txt_GotFocus empties that
                    // box, so editing an earlier box clears the following one and OK stays off
                    // until box five is typed again.
                    switch (tBox.Name)
                    {
                        case "txt_input_1":
                            txt_input_2.Focus();
                            break;
                        case "txt_input_2":
                            txt_input_3.Focus();
                            break;
                        case "txt_input_3":
                            txt_input_4.Focus();
                            break;
                        case "txt_input_4":
                            txt_input_5.Focus();
                            break;
                        // Box five sends focus back to the first empty box; only when all are
                        // filled is OK enabled.
                        case "txt_input_5":
                            if (txt_input_1.Text == "")
                            {
                                txt_input_1.Focus();
                            }
                            else if (txt_input_2.Text == "")
                            {
                                txt_input_2.Focus();
                            }
                            else if (txt_input_3.Text == "")
                            {
                                txt_input_3.Focus();
                            }
                            else if (txt_input_4.Text == "")
                            {
                                txt_input_4.Focus();
                            }
                            else if (txt_input_5.Text == "")
                            {
                                txt_input_5.Focus();
                            }
                            else
                            {
                                btn_OK.IsEnabled = true;
                            }
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            // Clearing the text raises txt_TextChanged with an empty box, which disables OK
            // without moving focus.
            tBox.Text = "";
            tBox.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#C3C0C0");
            tBox.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#929090");
        }
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            // Only the background is restored; the border set in txt_GotFocus stays.
            tBox.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#C3C0C0");
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a fixed support page with the shell's default handler.
            Process.Start("https://www.vendor.example/support/notebook/service-location/");
        }

        /// <summary>
        /// Returns the check digit for a number strictly between 1000 and 9999, otherwise -1. For
        /// 1234: D0=1, D1=2, D2=3, D3=4, L=(4+2)*3=18, R=3+1=4, T is the units digit of 22, i.e. 2,
        /// and the result is 10-2=8. When T is 0, D is 10 and the result is 0, so valid numbers
        /// give 0 to 9.
        /// </summary>
        private int GetFullNumber(int number)
        {
            if (number > 1000 && number < 9999)
            {
                int D0 = digit(number, 3);
                int D1 = digit(number, 2);
                int D2 = digit(number, 1);
                int D3 = digit(number, 0);
                int L = ((D3 + D1) * 3);
                int R = (D2 + D0);
                int T = digit((L + R), 0);
                int D = 10 - T;
                int full_number = 0;
                if (D < 10)
                {
                    full_number = D;
                }
                return full_number;
            }
            else
            {
                return -1;
            }
            
        }
        public bool IsNumandEG(string word)
        {
            // The pattern matches any character outside ASCII letters and digits, so true means
            // every character is a letter or digit; an empty string also yields true.
            Regex regex = new Regex(@"[^A-Za-z0-9]");
            return !regex.IsMatch(word);
        }
        private int digit(int number, int n)
        {
            // Divides by 10^n in floating point and truncates after the modulo: digit(1234, 2) is
            // 12.34 % 10 = 2.34, cast to 2.
            return (int)((number / Math.Pow(10, n)) % 10);
        }
    }
}
