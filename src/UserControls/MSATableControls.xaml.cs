using System.Windows;

namespace MXPM70_DVT.UserControls
{
    /// <summary>
    /// Load/Save tab: the module's whole memory image, its checksums and the password
    /// </summary>
    public partial class MSATableControls : System.Windows.Controls.UserControl
    {
        #region Events
        /// <summary>
        /// Read the whole image
        /// </summary>
        public event System.Action OnRefreshTriggered;

        /// <summary>
        /// Write the ticked rows; carries which rows are not written and whether in sequential transfers
        /// </summary>
        public event System.Action<bool[], bool> OnWriteTriggered;

        /// <summary>
        /// Write the password; carries whether in one sequential transfer
        /// </summary>
        public event System.Action<bool> OnPasswordTriggered;
        #endregion

        #region Public Members
        /// <summary>
        /// Memory image, five blocks of 128 rows: lower memory, then upper memory of pages 00h-03h.
        /// Columns: address, hex, decimal, ASCII, page, write tick
        /// </summary>
        public System.Data.DataTable msaTable;

        /// <summary>
        /// The user's write tick of each row
        /// </summary>
        public bool[] RowisChecked = new bool[640];
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MSATableControls()
        {
            InitializeComponent();
            msaTable = new System.Data.DataTable();
            msaTable.Columns.Add("Address", typeof(int));
            msaTable.Columns.Add("Hex", typeof(string));
            msaTable.Columns.Add("Decimal", typeof(int));
            msaTable.Columns.Add("ASCII", typeof(char));
            msaTable.Columns.Add("Page", typeof(string));
            msaTable.Columns.Add("Write", typeof(bool));
            for (int i = 0; i < 640; i++)
            {
                msaTable.Rows.Add(i < 128 ? i : (i % 128) + 128, "00", 0, '\0', i < 128 ? "Lower" : (i / 128 - 1).ToString("X2") + "h", false);
            }
            msaGrid.DataSource = msaTable;
        }

        #region Control Events
        /// <summary>
        /// Commits a write tick at once, so that CellValueChanged sees it
        /// </summary>
        private void msaGrid_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
        {
            if (msaGrid.CurrentCell is System.Windows.Forms.DataGridViewCheckBoxCell)
            {
                msaGrid.CommitEdit(System.Windows.Forms.DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Keeps RowisChecked up to date as the user ticks rows
        /// </summary>
        private void msaGrid_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 5) { return; }
            // The grid may be sorted, so the row's place in the table comes from its data row.
            var row = ((System.Data.DataRowView)msaGrid.Rows[e.RowIndex].DataBoundItem).Row;
            RowisChecked[row.Table.Rows.IndexOf(row)] = (bool)msaGrid.Rows[e.RowIndex].Cells[5].Value;
        }

        /// <summary>
        /// Read the whole image
        /// </summary>
        private void btn_Read_Click(object sender, RoutedEventArgs e)
        {
            OnRefreshTriggered?.Invoke();
        }

        /// <summary>
        /// Write the ticked rows as edited in the grid
        /// </summary>
        private void btn_Write_Click(object sender, RoutedEventArgs e)
        {
            // The grid shows a copy of msaTable, and MainWindow writes from msaTable, so the edited
            // hex values are committed and taken back first.
            var shown = (System.Data.DataTable)msaGrid.DataSource;
            msaGrid.EndEdit();
            msaGrid.BindingContext[shown].EndCurrentEdit();
            var isRO = new bool[640];
            for (int i = 0; i < 640; i++)
            {
                msaTable.Rows[i][1] = shown.Rows[i][1];
                isRO[i] = !RowisChecked[i];
            }
            OnWriteTriggered?.Invoke(isRO, cb_Sequential.IsChecked == true);
        }

        /// <summary>
        /// Write the password
        /// </summary>
        private void btn_Password_Click(object sender, RoutedEventArgs e)
        {
            OnPasswordTriggered?.Invoke(cb_Sequential.IsChecked == true);
        }
        #endregion
    }
}
