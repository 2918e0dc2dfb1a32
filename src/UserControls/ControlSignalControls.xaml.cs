using System.Windows;
using System.Windows.Controls;

namespace MXPM70_DVT.UserControls
{
    /// <summary>
    /// Control Signals tab: the module's pins and the board's I2C rate
    /// </summary>
    public partial class ControlSignalControls : UserControl
    {
        #region Events
        /// <summary>
        /// The user moved a pin's slider; carries the slider's name
        /// </summary>
        public event System.Action<string> OnSignalChanged;

        /// <summary>
        /// A pin group is to be read; carries the name of its button
        /// </summary>
        public event System.Action<string> OnSignalRefreshed;

        /// <summary>
        /// The user chose an I2C rate
        /// </summary>
        public event System.Action<CMIS.I2CRate> OnRateChanged;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ControlSignalControls()
        {
            InitializeComponent();
        }

        #region Control Events
        /// <summary>
        /// Pin slider moved
        /// </summary>
        private void Signal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = (Slider)sender;
            // Only a move by the user, who holds the slider by mouse or keyboard, is raised. MainWindow
            // setting Value during a refresh must not start another read-modify-write of the port.
            if (slider.IsMouseCaptureWithin || slider.IsKeyboardFocusWithin)
            {
                OnSignalChanged?.Invoke(slider.Name);
            }
        }

        /// <summary>
        /// Read a pin group
        /// </summary>
        private void SignalRefresh_Click(object sender, RoutedEventArgs e)
        {
            OnSignalRefreshed?.Invoke(((FrameworkElement)sender).Name);
        }

        /// <summary>
        /// I2C rate chosen; both lists start at 100 kHz and go up in the order of I2CRate
        /// </summary>
        private void cb_i2cRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnRateChanged?.Invoke((CMIS.I2CRate)((ComboBox)sender).SelectedIndex);
        }
        #endregion
    }
}
