using System.Windows;

namespace MXPM70_DVT.UserControls
{
    /// <summary>
    /// Monitor tab: module and board (MCB) values, and the alarm/warning flag LEDs the monitoring thread sets
    /// </summary>
    public partial class MonitoringControls : System.Windows.Controls.UserControl
    {
        #region Events
        /// <summary>
        /// Pause/resume monitor pressed
        /// </summary>
        public event System.Action OnRefreshPressed;

        /// <summary>
        /// Refresh MCB pressed
        /// </summary>
        public event System.Action OnRefreshMCBPressed;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitoringControls()
        {
            InitializeComponent();
        }

        #region Button Events
        /// <summary>
        /// Pause/resume monitor
        /// </summary>
        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            OnRefreshPressed?.Invoke();
        }

        /// <summary>
        /// Refresh MCB
        /// </summary>
        private void btn_refreshMCB_Click(object sender, RoutedEventArgs e)
        {
            OnRefreshMCBPressed?.Invoke();
        }
        #endregion
    }
}
