/*
 * Subclasses the AvalonDock docking manager while reusing its default style, so it renders like
 * the base control; the active-content override only forwards to the base.
 */
using System.Windows;
using AvalonDock;

namespace Evtador.Controls
{
    public class MyDockingManager : DockingManager
    {
        static MyDockingManager()
        {
            //Use the default style of DockingManager
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyDockingManager), new FrameworkPropertyMetadata(typeof(DockingManager)));
        }

        protected override void OnActiveContentChanged(DependencyPropertyChangedEventArgs e)
        {
                base.OnActiveContentChanged(e);
        }
    }
}
