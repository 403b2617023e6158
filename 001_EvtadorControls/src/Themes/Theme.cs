/*
 * A resource dictionary that loads its XAML from a URI given at construction; a flag makes
 * repeated InitializeComponent calls do nothing.
 */
using System;
using System.Windows;

namespace Evtador.Controls.Themes
{
    public class Theme : ResourceDictionary,ITheme
    {
        private bool _contentLoaded;
        private System.Uri _xamlResourcePath;

        public Theme(System.Uri xamlResourcePath)
        {
            _xamlResourcePath = xamlResourcePath;
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, _xamlResourcePath);
            
        }
    }
}
