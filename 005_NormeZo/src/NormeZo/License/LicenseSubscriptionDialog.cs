/*
 * Collects a user name and password and passes them to the licence's subscription check. The
 * result is then read back from IsServiceSubscriptionLicenseValid and SubscriptionEndDate, shown
 * in a notification, and the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace NormeZo.License
{
  /// <summary>
  /// Signs in at the licence server with the customer's account and checks the service
  /// subscription there (LicenseManager.checkSubscriptionInOdoo), then shows the result.
  /// </summary>
  public class LicenseSubscriptionDialog : Form
  {
    private readonly TextBox _user = new TextBox { Width = 220 };
    private readonly TextBox _password = new TextBox { Width = 220, UseSystemPasswordChar = true };

    public LicenseSubscriptionDialog()
    {
      Text = Resource.S_LicenseDlg_SubscriptionBtn;
      Font = Program.StandardFont;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;

      TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
      table.Controls.Add(new Label { Text = Resource.S_LicenseDlg_labelDescSubscription, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) }, 0, 0);
      // GetControlFromPosition finds the description label again at cell (0, 0), so it can span
      // both columns.
      table.SetColumnSpan(table.GetControlFromPosition(0, 0), 2);
      table.Controls.Add(new Label { Text = "User", AutoSize = true }, 0, 1);
      table.Controls.Add(_user, 1, 1);
      table.Controls.Add(new Label { Text = "Password", AutoSize = true }, 0, 2);
      table.Controls.Add(_password, 1, 2);
      Button ok = new Button { Text = Resource.S_LicenseDlg_buttonOK, AutoSize = true };
      ok.Click += ok_Click;
      Button cancel = new Button { Text = Resource.S_LicenseDlg_buttonCancel, DialogResult = DialogResult.Cancel, AutoSize = true };
      FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
      buttons.Controls.Add(ok);
      buttons.Controls.Add(cancel);
      table.Controls.Add(buttons, 1, 3);
      Controls.Add(table);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    private void ok_Click(object sender, EventArgs e)
    {
      // With an empty user or password nothing happens: no server call is made and the dialog
      // stays open.
      if (_user.Text.Length == 0 || _password.Text.Length == 0)
        return;
      // The check runs on the UI thread, so the wait cursor is the only feedback, and the window
      // is blocked until the call returns.
      Cursor = Cursors.WaitCursor;
      Program.License.checkSubscriptionInOdoo(_user.Text, _password.Text);
      Cursor = Cursors.Default;
      // The outcome comes from the licence object after the call, not from a return value; a valid
      // subscription shows its end date in the current culture's short date format.
      if (Program.License.IsServiceSubscriptionLicenseValid)
        NotifyForm.Show(string.Format(Resource.S_LicenseDlg_ServiceSubscription01, Program.License.SubscriptionEndDate.ToShortDateString()));
      else
        NotifyForm.Show(Resource.S_LicenseDlg_ServiceSubscription02);
      DialogResult = DialogResult.OK;
      Close();
    }
  }
}
