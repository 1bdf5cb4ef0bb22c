using System.Windows.Controls;

namespace FendeTia.UserControls
{
    /// <summary>
    /// The follow-us buttons of the online help tab.
    /// </summary>
    public class TriStateButton : Button
    {
    }
}
