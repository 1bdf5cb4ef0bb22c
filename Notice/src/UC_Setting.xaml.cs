/*
 * A settings panel that only loads its XAML; the Loaded and mouse-up handlers do nothing, so any
 * behaviour comes from the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Notice
{
    /// <summary>
    /// UC_Setting.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Setting : UserControl
    {
        public UC_Setting()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void can_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }

}
