using System;
using System.Windows;
using System.Windows.Controls;

namespace FendeTia.UserControls
{
    /// <summary>
    /// One location of SelectLocationWindow; reports its Tag (country) and Content (name) when
    /// checked.
    /// </summary>
    public partial class UC_LocationRadioButton : UserControl
    {
        public event SelectLocationWindow.ReturnValueDelegate ReturnValueCallback;

        public UC_LocationRadioButton()
        {
            InitializeComponent();
        }

        private void radio_button_Checked(object sender, RoutedEventArgs e)
        {
            ReturnValueCallback?.Invoke(Convert.ToString(radio_button.Tag), Convert.ToString(radio_button.Content));
        }
    }
}
