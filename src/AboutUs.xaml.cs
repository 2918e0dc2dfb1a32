namespace MXPM70_DVT
{
    /// <summary>
    /// About window, opened by clicking the logo: the program's name and version
    /// </summary>
    public partial class AboutUs : System.Windows.Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AboutUs()
        {
            InitializeComponent();
            // The program's name is the main window's title, so the two always agree.
            lbl_programName.Content = System.Windows.Application.Current.MainWindow.Title;
            lbl_version.Content = "Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
