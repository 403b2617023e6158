/*
 * A Button that stores ImageSource dependency properties for its normal, hover, pressed and
 * disabled looks; the default style keyed to ImageButton is what displays them. DisabledImage
 * falls back to a clone of NormalImage in two places. Coercion handles a DisabledImage value that
 * is set or re-evaluated, and a one-time Loaded handler covers a NormalImage that arrives after
 * DisabledImage was last coerced.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Evtador.Controls
{
    /// <summary>
    /// 图片按钮，自定义普通，悬停，按下图片
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty NormalImageProperty;

        public static readonly DependencyProperty HoverImageProperty;

        public static readonly DependencyProperty ClickImageProperty;

        public static readonly DependencyProperty DisabledImageProperty;

        static ImageButton()
        {
            NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageSource), typeof(ImageButton));
            HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ImageButton));
            ClickImageProperty = DependencyProperty.Register("ClickImage", typeof(ImageSource), typeof(ImageButton));
            // Only DisabledImage gets metadata, with a null default and a coerce callback; the
            // other three registrations are plain.
            DisabledImageProperty = DependencyProperty.Register("DisabledImage",
                                                                typeof(ImageSource),
                                                                typeof(ImageButton),
                                                                new FrameworkPropertyMetadata(null,
                                                                                              DisabledImageCoerceValueCallback));

            // Makes style lookup use ImageButton as the key instead of inheriting Button's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageButton()
        {
            Loaded += ImageButton_Loaded;
        }

        /// <summary>
        /// Detaches itself, so it runs only on the first load. Coercion runs only when
        /// DisabledImage itself is set or invalidated, so a NormalImage set later would not reach
        /// it; this copies NormalImage once if DisabledImage is still empty.
        /// </summary>
        void ImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= ImageButton_Loaded;

            if (DisabledImage == null && NormalImage != null)
            {
                DisabledImage = NormalImage.Clone();
            }
        }

        /// <summary>
        /// 正常状态图片(无状态图片)
        /// </summary>
        public ImageSource NormalImage
        {
            get
            {
                return (ImageSource)GetValue(NormalImageProperty);
            }
            set
            {
                SetValue(NormalImageProperty, value);
            }
        }

        /// <summary>
        /// 悬停图片
        /// </summary>
        public ImageSource HoverImage
        {
            get
            {
                return (ImageSource)GetValue(HoverImageProperty);
            }
            set
            {
                SetValue(HoverImageProperty, value);
            }
        }

        /// <summary>
        /// 点击状态图片
        /// </summary>
        public ImageSource ClickImage
        {
            get
            {
                return (ImageSource)GetValue(ClickImageProperty);
            }
            set
            {
                SetValue(ClickImageProperty, value);
            }
        }

        /// <summary>
        /// A null DisabledImage becomes a clone of NormalImage when one exists; otherwise the given
        /// value, null included, is kept.
        /// </summary>
        private static object DisabledImageCoerceValueCallback(DependencyObject d, object baseValue)
        {
            var button = d as ImageButton;

            if (baseValue == null && button.NormalImage != null)
            {
                return button.NormalImage.Clone();
            }

            return baseValue;
        }

        /// <summary>
        /// 禁用状态图片(默认为普通状态图片)
        /// </summary>
        public ImageSource DisabledImage
        {
            get
            {
                return (ImageSource)GetValue(DisabledImageProperty);
            }
            set
            {
                SetValue(DisabledImageProperty, value);
            }
        }
    }
}
