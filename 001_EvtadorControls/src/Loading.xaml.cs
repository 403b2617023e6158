/*
 * Shows a loading overlay whose message is built from a format string and whose background mask,
 * title strip and size can be adjusted after construction; the Title and Text setters write
 * straight into named XAML elements and have no getters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Evtador.Controls.Resources;

namespace Evtador.Controls
{
    public partial class Loading : UserControl
    {
        public Loading()
        {
            this.InitializeComponent();
            // Text is set before FormatMessage is assigned, so this first call writes the empty
            // string unformatted.
            this.Text = ""; 
            this.FormatMessage = Resource.LoadingText;
        }

        #region 属性

        /// <summary>
        /// 名称
        /// </summary>
        public string Title
        {
            set
            {
                this.titleText.Text = value;
                // A null or empty title hides the whole title border rather than leaving a blank
                // strip.
                if (string.IsNullOrEmpty(value))
                {
                    this.borderTitle.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.borderTitle.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Text
        {
            set
            {
                if (string.IsNullOrWhiteSpace(FormatMessage))
                {
                    this.loadingText.Text = value;
                }
                else
                {
                    // The value is passed as the single format argument, with null turned into the
                    // empty string; a blank FormatMessage shows the value as it is.
                    this.loadingText.Text = string.Format(FormatMessage, value ?? "");
                }
            }
        }


        public String FormatMessage{ get; set; }

        /// <summary>
        /// 遮罩背景色
        /// </summary>
        public Brush MaskBackground
        {
            get
            {
                return this.grdBg.Background;
            }
            set
            {
                this.grdBg.Background = value;
            }
        }

        /// <summary>
        /// 遮罩背景透明度
        /// </summary>
        public double MaskOpacity
        {
            get
            {
                return this.grdBg.Opacity;
            }
            set
            {
                this.grdBg.Opacity = value;
            }
        }

        #endregion
        public void SetSize(Size size)
        {
            this.gRoot.MinHeight = 0;
            this.gRoot.MinWidth = 0;
            this.img.Stretch = Stretch.Fill;
            // The image is a square 80% of the height, so a size 50 high gives a 40 by 40 image;
            // widths of 200 or less also drop the font size to 12.
            double len = size.Height * 0.8;
            this.img.Height = len;
            this.img.Width = len;
            this.Width = size.Width;
            this.Height = size.Height;
            this.FontSize = size.Width > 200 ? this.FontSize : 12;
        }



    }
}
