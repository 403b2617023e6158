/*
 * Builds an alert from a XAML layout. Chained constructors fill in the message, an optional title
 * and an optional fixed size. Both the inner alert element's own Closed event and the OK button
 * lead into one handler, which collapses the control and raises this control's Closed event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Evtador.Controls
{
    public partial class Alert : UserControl, IAlert
    {
        /// <summary>
        /// constructor
        /// </summary>
        public Alert()
        {
            this.InitializeComponent();

            // Routing the inner element's close and the OK click through Alert_OnClose keeps
            // hiding and notifying in one place.
            this.alert.Closed += new RoutedEventHandler(Alert_OnClose);
            //close
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Alert_OnClose(sender, e);
        }

        /// <summary>
        /// constructor
        /// </summary>
        public Alert(string info)
            : this()
        {
            this.info.Text = info;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public Alert(string title, string info)
            : this(info)
        {
            // A null title leaves whatever title the XAML layout sets.
            if (title != null)
            {
                this.alert.Title = title;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public Alert(string title, string info, Size size)
            : this(title, info)
        {
            // Pass Size.Empty to keep the layout's own size; the minimums are cleared first so
            // that a size smaller than them still takes effect.
            if (size != Size.Empty)
            {
                this.alert.MinHeight = 0;
                this.alert.MinWidth = 0;
                this.alert.Width = size.Width;
                this.alert.Height = size.Height;
            }
        }

        private RoutedEventHandler mclosed;
        /// <summary>
        /// ALert close event
        /// </summary>
        public event RoutedEventHandler Closed
        {
            add { mclosed += value; }
            remove { mclosed -= value; }
        }
        #region 方法
        private void OnClose(object sender, RoutedEventArgs e)
        {
            var handler = this.mclosed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void Alert_OnClose(object sender, RoutedEventArgs e)
        {
            // The control is collapsed before subscribers run, so a handler sees it already
            // hidden.
            this.Visibility = System.Windows.Visibility.Collapsed;
            this.OnClose(sender, e);
        }

        private void Mask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        #endregion
    }
}
