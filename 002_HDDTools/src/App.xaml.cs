using System.Windows;

namespace HDD_Tools
{
    /// <summary>
    /// Starts HDD Tools with MainWindowView.
    /// </summary>
    public partial class App : Application
    {
    }
}
