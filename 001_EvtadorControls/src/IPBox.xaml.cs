/*
 * Edits a dotted address in four text boxes whose shared DataContext, bdMid, is an IPPoint, and
 * keeps the dependency property Text in step with it in both directions. A change to Text goes to
 * IPPoint.SetIP. Each part change that IPPoint raises writes the dotted string back into Text.
 * Both directions compare strings before writing, which stops the two from calling each other
 * without end. Key handlers move focus between the parts on dots, arrows, full parts and
 * Backspace, and the focus and mouse handlers recolour bdMid's border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evtador.Controls
{
    public partial class IPBox : ContentControl
    {
        /// <summary>
        /// Defaults to the empty string; every change runs TextPropertyCallback, which is how a
        /// value set from outside reaches the parts.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(IPBox), new PropertyMetadata("", TextPropertyCallback));
        private System.Windows.Media.Brush brush;
        private IPPoint ip;

        public IPBox()
        {
            this.InitializeComponent();
            // The IPPoint is created before its handler is attached, so the empty parts it sets in
            // its own constructor raise nothing here.
            this.ip = new IPPoint();
            this.bdMid.DataContext = this.ip;
            this.ip.PropertyChanged += ip_PropertyChanged;
            this.brush = this.bdOuter.BorderBrush;
        }

        void ip_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Because SetIP assigns the parts one at a time, each notification rewrites Text with
            // a partly updated address. Text therefore passes through intermediate values before
            // it settles. The callback that follows finds Text equal to ip.ToString() and does not
            // call SetIP again.
            if (this.Text != this.ip.ToString())
                this.Text = this.ip.ToString();
        }

        #region TextBox逻辑操作
        /// <summary>
        /// 第一个输入的小数点}操作捕获
        /// </summary>
        private void txtboxFirstPart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A dot in the first part means "next part". The second box receives focus with its
            // text selected, so the digits typed next replace its old value.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                //给第二个文本框获取焦点，并选中文本
                this.txtboxSecondPart.Focus();
                this.txtboxSecondPart.SelectAll();

                // Handled is set so the key counts as consumed here.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 第二个输入的小数点}操作捕获
        /// </summary>
        private void txtboxSecondPart_KeyDown(object sender, KeyEventArgs e)
        {
            // Same as the first part, one box further along.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                //给第三个文本框获取焦点，并选中文本
                this.txtboxThridPart.Focus();
                this.txtboxThridPart.SelectAll();

                e.Handled = true;
            }
        }

        /// <summary>
        /// 第三个输入的小数点}操作捕获
        /// </summary>
        private void txtboxThridPart_KeyDown(object sender, KeyEventArgs e)
        {
            // Same as the first part, moving from the third box to the fourth.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                //给第四个文本框获取焦点，并选中文本
                this.txtboxFourthPart.Focus();
                this.txtboxFourthPart.SelectAll();

                e.Handled = true;
            }
        }

        /// <summary>
        /// 第四个输入的小数点}屏蔽
        /// </summary>
        private void txtboxForthPart_KeyDown(object sender, KeyEventArgs e)
        {
            // The last part has no next box, so the dot is only marked handled.
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 第一个文本框获取焦点事件批量处理事件
        /// 1.输入框输入数据之后方向键可以移动到第二输入框;
        /// 2.输入框内输入符合规定的IP第二部分值之后方向键可以移动过去;
        /// </summary>
        private void txtboxFirstPart_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtbox = (TextBox)sender;
            // 3 is the MaxLength set in the XAML. A full part jumps to the next part on the release
            // of Right or a digit, including the third digit itself.
            if (txtbox.Text.Length == 3)
            {
                // Example: typing 192 moves on when the 2 is released. Left does nothing in the
                // first part, because no box lies before it.
                if (e.Key == Key.Right || IsDigitKey(e.Key))
                {
                    //给第二个文本框获取焦点，并选中文本
                    this.txtboxSecondPart.Focus();
                    this.txtboxSecondPart.SelectAll();
                }
            }
            else
            {
                // Below three characters only Right moves on, and it does so on every release,
                // wherever the caret is.
                if (e.Key == Key.Right)
                {
                    //给第二个文本框获取焦点，并选中文本
                    this.txtboxSecondPart.Focus();
                    this.txtboxSecondPart.SelectAll();
                }
            }
        }

        /// <summary>
        /// 第二个文本框获取焦点事件批量处理事件
        /// 1.输入框没输入数据则按Left键可以移动到前一个输入框;如果有数据，则左右方向键，可以在前后输入框内移动。
        /// 2.输入框输入数据之后方向键可以移动到第三输入框;
        /// 3.输入框内输入符合规定的IP第二部分值之后方向键可以移动过去;
        /// </summary>
        private void txtboxSecondPart_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtbox = (TextBox)sender;
            if (txtbox.Text.Length == 3)
            {
                // With a full part, Right and a digit's release go forward, and only Left goes
                // back.
                if (e.Key == Key.Left)
                {
                    this.txtboxFirstPart.Focus();
                    this.txtboxFirstPart.SelectAll();
                }
                else if (e.Key == Key.Right)
                {
                    this.txtboxThridPart.Focus();
                    this.txtboxThridPart.SelectAll();
                }
                else if (IsDigitKey(e.Key))
                {
                    this.txtboxThridPart.Focus();
                    this.txtboxThridPart.SelectAll();
                }
            }
            else
            {
                // Left and Right switch boxes on any release, even when the caret is in the middle
                // of the text.
                if (e.Key == Key.Left)
                {
                    this.txtboxFirstPart.Focus();
                    this.txtboxFirstPart.SelectAll();
                }
                else if (e.Key == Key.Right)
                {
                    this.txtboxThridPart.Focus();
                    this.txtboxThridPart.SelectAll();
                }
                else if (txtbox.Text.Length == 0 && e.Key == Key.Back)
                {
                    this.txtboxFirstPart.Focus();
                    // The caret is placed at the end of the previous part instead of selecting it,
                    // so the next Backspace deletes that part's last digit.
                    this.txtboxFirstPart.SelectionStart = this.txtboxFirstPart.Text.Length;
                }
            }
        }

        /// <summary>
        /// 第三个文本框获取焦点事件批量处理函数
        /// 1.输入框没输入数据则按Left键可以移动到前一个输入框;如果有数据，则左右方向键，可以在前后输入框内移动。
        /// 2.输入框输入数据之后方向键可以移动到第四输入框;
        /// 3.输入框内输入符合规定的IP第二部分值之后方向键可以移动过去;
        /// </summary>
        private void txtboxThridPart_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtbox = (TextBox)sender;
            // Same rules as the second part, shifted one box along.
            if (txtbox.Text.Length == 3)
            {
                if (e.Key == Key.Left)
                {
                    this.txtboxSecondPart.Focus();
                    this.txtboxSecondPart.SelectAll();
                }
                else if (e.Key == Key.Right)
                {
                    this.txtboxFourthPart.Focus();
                    this.txtboxFourthPart.SelectAll();
                }
                else if (IsDigitKey(e.Key))
                {
                    this.txtboxFourthPart.Focus();
                    this.txtboxFourthPart.SelectAll();
                }
            }
            else
            {
                if (e.Key == Key.Left)
                {
                    this.txtboxSecondPart.Focus();
                    this.txtboxSecondPart.SelectAll();
                }
                else if (e.Key == Key.Right)
                {
                    this.txtboxFourthPart.Focus();
                    this.txtboxFourthPart.SelectAll();
                }
                else if (txtbox.Text.Length == 0 && e.Key == Key.Back)
                {
                    this.txtboxSecondPart.Focus();
                    this.txtboxSecondPart.SelectionStart = this.txtboxSecondPart.Text.Length;
                }
            }
        }

        /// <summary>
        /// 第四个文本框获取焦点事件批量处理函数
        /// 1.按Left键可以移动到前一个输入框;输入框没输入数据则按Backspace键也可以移动到前一个输入框;
        /// </summary>
        private void txtboxFourthPart_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextBox txtbox = (TextBox)sender;
            // The last part never moves forward. Left moves back whatever the part's length.
            if (e.Key == Key.Left)
            {
                this.txtboxThridPart.Focus();
                this.txtboxThridPart.SelectAll();
            }
            else if (txtbox.Text.Length == 0 && e.Key == Key.Back)
            {
                this.txtboxThridPart.Focus();
                this.txtboxThridPart.SelectionStart = this.txtboxThridPart.Text.Length;
            }
            return;
        }

        /// <summary>
        /// Only a digit typed into a full part moves on; Tab, Shift, Home and the like do not.
        /// </summary>
        private static bool IsDigitKey(Key key)
        {
            // Top-row and numeric-keypad digits both count; each range of Key values runs
            // consecutively from 0 to 9.
            return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);
        }
        #endregion

        #region Border 的焦点设置

        /// <summary>
        /// 获得焦点事件
        /// </summary>
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus and MouseEnter use the same blue, and LostFocus and MouseLeave the same
            // dark grey, each as a new brush. Whichever of these events fired last decides the
            // border colour.
            this.bdMid.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0x88, 0xff));
        }

        /// <summary>
        /// 失去焦点事件
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            this.bdMid.BorderBrush = new SolidColorBrush(Color.FromRgb(0x29, 0x29, 0x29));

        }

        /// <summary>
        /// MouseEnter事件
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.bdMid.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0x88, 0xff));
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.bdMid.BorderBrush = new SolidColorBrush(Color.FromRgb(0x29, 0x29, 0x29));
        }
        #endregion

        /// <summary>
        /// 从Text的值更新到IP值
        /// </summary>
        private static void TextPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IPBox ipbox = d as IPBox;
            // Does nothing when the property is set on anything other than an IPBox.
            if (ipbox == null) return;
            string ip = e.NewValue as string;
            if (ip != ipbox.ip.ToString())
                ipbox.ip.SetIP(ip);
        }

        public string Text
        {
            // The CLR wrapper only forwards to TextProperty; bindings and styles bypass it and
            // still reach the callback.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
