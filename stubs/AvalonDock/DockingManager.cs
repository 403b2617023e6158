// Stand-in for AvalonDock's DockingManager: a content control with the ActiveContent
// property whose change Evtador.Controls.MyDockingManager overrides. It docks nothing;
// its default style (Themes/Generic.xaml) only shows its content.
using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace AvalonDock
{
    public class DockingManager : ContentControl
    {
        public static readonly DependencyProperty ActiveContentProperty =
            DependencyProperty.Register("ActiveContent", typeof(object), typeof(DockingManager),
                new FrameworkPropertyMetadata(null, (d, e) => ((DockingManager)d).OnActiveContentChanged(e)));

        static DockingManager()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockingManager), new FrameworkPropertyMetadata(typeof(DockingManager)));
        }

        public object ActiveContent
        {
            get { return GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        protected virtual void OnActiveContentChanged(DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
