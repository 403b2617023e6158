using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evtador.Controls
{
    /// <summary>
    /// Covers its owner while it is locked. The unlock button raises OpeningLock, and the owner
    /// decides whether to close it.
    /// </summary>
    public class LockWindow : Window
    {
        public LockWindow()
        {
            this.Background = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));
            var btnUnlock = new Button
            {
                Content = "Unlock",
                MinWidth = 75,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            btnUnlock.Click += (sender, e) =>
            {
                if (this.OpeningLock != null)
                {
                    this.OpeningLock(this, EventArgs.Empty);
                }
            };
            this.Content = btnUnlock;
        }

        public bool IsLock { get; set; }

        /// <summary>
        /// Raised when the user asks to unlock.
        /// </summary>
        public event EventHandler OpeningLock;
    }
}
