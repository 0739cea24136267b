/*
 * Shows the about window, which closes itself as soon as it loses activation, e.g. on a click
 * elsewhere.
 */
using System;
using System.Windows;

namespace pelretix.Apps.TrashKeeperTray
{
  public partial class AboutView
  {
    public AboutView()
    {
      this.InitializeComponent();
    }

    private void Window_Deactivated(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
