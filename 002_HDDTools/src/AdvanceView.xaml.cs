using System;
using System.Windows;

namespace HDD_Tools
{
    /// <summary>
    /// The "..." dialog: a card number for the card-number type, an event type number for the
    /// intelligent-event type. OK keeps them in AdvanceMsg for the next search.
    /// </summary>
    public partial class AdvanceView : Window
    {
        /// <param name="videoTypeIndex">the index chosen in the video type box, whose entries
        /// follow AlarmType's values in order</param>
        public AdvanceView(int videoTypeIndex)
        {
            this.InitializeComponent();
            Array types = Enum.GetValues(typeof(AlarmType));
            if (videoTypeIndex >= 0 && videoTypeIndex < types.Length)
            {
                AlarmType type = (AlarmType)types.GetValue(videoTypeIndex);
                this.txtCardNum.IsEnabled = type == AlarmType.CardNumber;
                this.txtIAType.IsEnabled = type == AlarmType.IntelligentEvent;
            }
            this.txtCardNum.Text = AdvanceMsg.cardMsg;
            this.txtIAType.Text = AdvanceMsg.capacityType.ToString();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtCardNum.IsEnabled)
            {
                AdvanceMsg.cardMsg = this.txtCardNum.Text.Trim();
            }
            if (this.txtIAType.IsEnabled)
            {
                int.TryParse(this.txtIAType.Text, out AdvanceMsg.capacityType);
            }
            this.DialogResult = true;
        }
    }
}
