/*
 * Holds the four parts of a dotted address as strings and raises PropertyChanged for each part
 * that changes. Every write, whether from a property setter or from SetIP, passes through
 * CheckPropertyValue. That method trims the text, clamps numbers to 0–255 and drops text that does
 * not parse. ToString joins the parts with dots and gives "..." when all of them are empty.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace Evtador.Controls
{
    public class IPPoint : INotifyPropertyChanged
    {
        public IPPoint()
            : this(null)
        {
        }

        public IPPoint(string ip)
        {
            // With null, as from the parameterless constructor, all four parts start empty; no
            // handler can be attached yet, so nothing is notified.
            this.SetIP(ip);
        }

        public string Ip1 { get { return this.ip1; } set { this.CheckPropertyValue(ref this.ip1, value, "Ip1"); } }
        private string ip1;

        public string Ip2 { get { return this.ip2; } set { this.CheckPropertyValue(ref this.ip2, value, "Ip2"); } }
        private string ip2;

        public string Ip3 { get { return this.ip3; } set { this.CheckPropertyValue(ref this.ip3, value, "Ip3"); } }
        private string ip3;

        public string Ip4 { get { return this.ip4; } set { this.CheckPropertyValue(ref this.ip4, value, "Ip4"); } }
        private string ip4;

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", Ip1, Ip2, Ip3, Ip4);
        }

        /// <summary>
        /// 设置IP值
        /// </summary>
        public void SetIP(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                // The chained assignment sets Ip4 first and Ip1 last, and each part sends its own
                // notification.
                this.Ip1 = this.Ip2 = this.Ip3 = this.Ip4 = string.Empty;
                return;
            }

            string[] ips = ip.Split(new char[] { '.' });
            // Only exactly four dot-separated pieces are used. "1.2.3" and "1.2.3.4.5" leave the
            // parts unchanged, while "1..3.4" empties the second part.
            if (ips != null && ips.Count() == 4)
            {
                this.Ip1 = ips[0].Trim();
                this.Ip2 = ips[1].Trim();
                this.Ip3 = ips[2].Trim();
                this.Ip4 = ips[3].Trim();
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// A null or empty value is always stored as empty and notified, even if unchanged. Text that doesn't parse
        /// as a short, or that equals the current value, is dropped without notification.
        /// </summary>
        private void CheckPropertyValue(ref string property, string value, string propertyName)
        {
            short temp;

            // Examples: " 300 " becomes "255", "-5" becomes "0", and "007" is stored as typed.
            // "40000" does not parse as a short and is dropped, so the old text stays.
            string pro = (value ?? "").Trim();
            //修改范围---0~255
            if (pro == "" || pro == string.Empty)
            {
                property = pro;
                this.OnPropertyChanged(propertyName);
                return;
            }
            // The comparison uses the trimmed text before clamping, so writing "300" over "255"
            // still stores "255" and notifies.
            if (property != pro && short.TryParse(pro, out temp))
            {
                if (temp <= 255 && temp >= 0)
                {
                    property = pro;
                }
                else if (temp > 255)
                {
                    property = "255";
                }
                else
                {
                    property = "0";
                }

                this.OnPropertyChanged(propertyName);
            }
        }
    }
}
