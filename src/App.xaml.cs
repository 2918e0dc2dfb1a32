namespace MXPM70_DVT
{
    /// <summary>
    /// Application start; StartupUri opens MainWindow
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
