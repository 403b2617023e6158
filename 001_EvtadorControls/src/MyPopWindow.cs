using System.Windows;

namespace Evtador.Controls
{
    /// <summary>
    /// A plain pop-up window: the root of ConfirmWnd and AlertWnd, and the window PopupView hosts
    /// its views in.
    /// </summary>
    public class MyPopWindow : Window
    {
        public MyPopWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.MinWidth = 280;
        }
    }
}
