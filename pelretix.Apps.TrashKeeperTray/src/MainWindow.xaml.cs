namespace pelretix.Apps.TrashKeeperTray
{
  /// <summary>
  /// MainWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class MainWindow
  {
    /// <summary>
    /// StartupUri opens this window at launch; it has no content.
    /// </summary>
    public MainWindow()
    {
      this.InitializeComponent();
    }
  }
}
