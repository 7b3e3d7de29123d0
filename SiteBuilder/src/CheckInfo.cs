/*
 * Holds a host, serial, domain and site ID as plain settable properties.
 */
#region


#endregion

namespace SiteBuilder.Aspx
{
    /// <summary>
    ///     CheckInfo 的摘要说明
    /// </summary>
    public class CheckInfo
    {
        /// <summary>
        /// Each property reads and writes its field directly with no checks, so null or zero stay
        /// exactly as set.
        /// </summary>
        private string Host_;
        private string SN_;
        private string Domain_;
        private int SiteID_;

        public CheckInfo()
        {
        }

        public string Host
        {
            get { return Host_; }
            set { Host_ = value; }
        }

        public string SN
        {
            get { return SN_; }
            set { SN_ = value; }
        }
        public string Domain
        {
            get { return Domain_; }
            set { Domain_ = value; }
        }

        public int SiteID
        {
            get { return SiteID_; }
            set { SiteID_ = value; }
        }

    }
}
