using System.Windows;

namespace MXPM70_DVT.UserControls
{
    /// <summary>
    /// I2C R/W tab: reads and writes one byte or a range on the chosen page
    /// </summary>
    public partial class I2CRWControls : System.Windows.Controls.UserControl
    {
        #region Events
        /// <summary>
        /// A page was checked; carries the page
        /// </summary>
        public event System.Action<byte> OnMemoryPageChange;

        /// <summary>
        /// Read one byte; carries its address
        /// </summary>
        public event System.Action<byte> OnReadTriggered;

        /// <summary>
        /// Write one byte; carries its address and value
        /// </summary>
        public event System.Action<byte, byte> OnWriteTriggered;

        /// <summary>
        /// Read a range; carries its start and end address
        /// </summary>
        public event System.Action<byte[]> OnMultiReadTriggered;

        /// <summary>
        /// Write msaTableMultiRW; carries whether in one sequential transfer
        /// </summary>
        public event System.Action<bool> OnMultiWriteTriggered;

        /// <summary>
        /// Show the selected page; carries the page select register
        /// </summary>
        public event System.Action<byte> OnRefreshTriggered;
        #endregion

        #region Public Members
        /// <summary>
        /// Bytes of the range read: address, hex, binary, ASCII
        /// </summary>
        public System.Data.DataTable msaTableMultiRW;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public I2CRWControls()
        {
            InitializeComponent();
            msaTableMultiRW = new System.Data.DataTable();
            msaTableMultiRW.Columns.Add("Address", typeof(int));
            msaTableMultiRW.Columns.Add("Hex", typeof(string));
            msaTableMultiRW.Columns.Add("Binary", typeof(string));
            msaTableMultiRW.Columns.Add("ASCII", typeof(char));
        }

        #region Private Functions
        /// <summary>
        /// Reads a decimal address, 0-255, from a box; shows a message when there is none
        /// </summary>
        private bool TryGetAddress(System.Windows.Controls.TextBox box, out byte address)
        {
            if (byte.TryParse(box.Text, out address)) { return true; }
            MessageBox.Show("Please enter an address from 0 to 255.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Page checked
        /// </summary>
        private void rb_UpperPage_Checked(object sender, RoutedEventArgs e)
        {
            OnMemoryPageChange?.Invoke(byte.Parse((string)((FrameworkElement)sender).Tag));
        }

        /// <summary>
        /// Show the page register 127 selects
        /// </summary>
        private void btn_refreshPage_Click(object sender, RoutedEventArgs e)
        {
            OnRefreshTriggered?.Invoke(127);
        }

        /// <summary>
        /// Read one byte
        /// </summary>
        private void btn_SingleByteRead_Click(object sender, RoutedEventArgs e)
        {
            byte address;
            if (TryGetAddress(tb_SingleByteAddress, out address)) { OnReadTriggered?.Invoke(address); }
        }

        /// <summary>
        /// Write the hex value typed to one byte
        /// </summary>
        private void btn_SingleByteWrite_Click(object sender, RoutedEventArgs e)
        {
            byte address, value;
            if (!TryGetAddress(tb_SingleByteAddress, out address)) { return; }
            if (!byte.TryParse(tb_SingleByteHexadecimal.Text, System.Globalization.NumberStyles.HexNumber, null, out value))
            {
                MessageBox.Show("Please enter a hex value from 00 to FF.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            OnWriteTriggered?.Invoke(address, value);
        }

        /// <summary>
        /// Read a range
        /// </summary>
        private void btn_MultiRead_Click(object sender, RoutedEventArgs e)
        {
            byte start, end;
            if (TryGetAddress(tb_MultiStartAddress, out start) && TryGetAddress(tb_MultiEndAddress, out end))
            {
                OnMultiReadTriggered?.Invoke(new byte[] { start, end });
            }
        }

        /// <summary>
        /// Write the range as edited in the grid
        /// </summary>
        private void btn_MultiWrite_Click(object sender, RoutedEventArgs e)
        {
            // The grid shows a copy of msaTableMultiRW, and MainWindow writes from msaTableMultiRW, so
            // the edited copy is committed and taken back first.
            var shown = msaGridMultiRW.DataSource as System.Data.DataTable;
            if (shown != null)
            {
                msaGridMultiRW.EndEdit();
                msaGridMultiRW.BindingContext[shown].EndCurrentEdit();
                msaTableMultiRW = shown.Copy();
            }
            OnMultiWriteTriggered?.Invoke(cb_MultiSequential.IsChecked == true);
        }
        #endregion
    }
}
