using System;
using System.Windows;
using System.Windows.Input;

namespace pelretix.Apps.TrashKeeperTray
{
  public partial class PreferenceView
  {
    public PreferenceView()
    {
      this.InitializeComponent();
    }
    
    private void buttonOk_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true; // ダイアログの戻り値を「True」に設定して閉じる
      this.Close();
    }
    /// <summary>
    /// Rejects a keystroke when the text it would give, typed over the selection at the caret, is
    /// not an integer from 0 to 999. E.g. "12" plus "3" at the end is checked as 123.
    /// </summary>
    private void RetentionPeriod_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      int days;
      bool isInvalid = (!Int32.TryParse(_textboxRetentionPeriod.Text.Remove(_textboxRetentionPeriod.SelectionStart, _textboxRetentionPeriod.SelectionLength).Insert(_textboxRetentionPeriod.SelectionStart, e.Text), out days));

      if ((days < 0) || (days > 999))
      {
        isInvalid = true;
      }

      e.Handled = isInvalid;
    }
  }
}
