using System.Windows;
using HDD_Tools.Properties;

namespace HDD_Tools
{
    /// <summary>
    /// The Settings dialog: the folder that exports are saved into.
    /// </summary>
    public partial class Configuration : Window
    {
        public Configuration()
        {
            this.InitializeComponent();
            this.txtSavePath.Text = Settings.Default.ConfigSavePath;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.ConfigSavePath = this.txtSavePath.Text.Trim();
            Settings.Default.Save();
            this.DialogResult = true;
        }
    }
}
