/*
 * The constructor builds one text box per entry of Keys, prefilled from the key=value customer
 * file. On OK every box is written back before any mail is built, so the data is kept even if
 * sending fails. In request mode a read-only code row comes first, and the mail is handed to
 * SmtpClient with a pickup folder; a failure leaves the dialog open. Kundenwert_suchen rereads the
 * file on every call, so it sees the latest save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;

namespace NormeZo.License
{
  /// <summary>
  /// Asks for the customer's data (organisation, address, phone, fax, mail), keeps it in
  /// CommonAppFolderPath\customer.txt for the prints (Kundenwert_suchen), and sends the licence
  /// request code with that data to the vendor. The mail service is outside the program: the mail is
  /// written as an .eml file into CommonAppFolderPath\Mail (SMTP pickup directory) for the user to send.
  /// </summary>
  public class Automail : Form
  {
    /// <summary>
    /// The order fixes both the rows of the dialog and the lines of the mail body; each entry is
    /// also the key used in the file.
    /// </summary>
    private static readonly string[] Keys = { "Organisation", "Strasse", "PLZ", "Stadt", "Telefon", "Fax", "Mail" };
    private const string VendorMail = "service@vendor.example";

    private readonly string _requestCode;
    private readonly bool _customerDataOnly;
    private readonly Dictionary<string, TextBox> _boxes = new Dictionary<string, TextBox>();

    /// <param name="requestCode">the licence request code to send</param>
    /// <param name="customerDataOnly">true: only edit and keep the customer data, send nothing</param>
    public Automail(string requestCode, bool customerDataOnly)
    {
      _requestCode = requestCode;
      _customerDataOnly = customerDataOnly;

      Text = customerDataOnly ? "Customer data" : Resource.S_LicenseDlg_SendMail;
      Font = Program.StandardFont;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;

      TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
      Dictionary<string, string> values = readCustomerData();
      if (!customerDataOnly)
        addRow(table, "Code", new TextBox { Text = requestCode, ReadOnly = true, Width = 300 });
      foreach (string key in Keys)
      {
        // Keys missing from the file start with an empty box.
        TextBox box = new TextBox { Width = 300, Text = values.TryGetValue(key, out string v) ? v : "" };
        _boxes[key] = box;
        addRow(table, key, box);
      }
      Button ok = new Button { Text = customerDataOnly ? "OK" : Resource.S_LicenseDlg_SendMail, AutoSize = true };
      ok.Click += ok_Click;
      Button cancel = new Button { Text = Resource.S_LicenseDlg_buttonCancel, DialogResult = DialogResult.Cancel, AutoSize = true };
      FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
      buttons.Controls.Add(ok);
      buttons.Controls.Add(cancel);
      // RowCount++ puts the buttons in the row after the last field and counts that row.
      table.Controls.Add(buttons, 1, table.RowCount++);
      Controls.Add(table);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    private static void addRow(TableLayoutPanel table, string label, Control c)
    {
      table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
      // The label and the control share the current RowCount row, and only the second add advances
      // it, so each call fills exactly one row.
      table.Controls.Add(c, 1, table.RowCount++);
    }

    private void ok_Click(object sender, EventArgs e)
    {
      Dictionary<string, string> values = new Dictionary<string, string>();
      foreach (string key in Keys)
        values[key] = _boxes[key].Text.Replace("\r", " ").Replace("\n", " ").Trim();
      writeCustomerData(values);

      if (!_customerDataOnly)
      {
        try
        {
          string dir = Program.CommonAppFolderPath + "Mail";
          Directory.CreateDirectory(dir);
          string body = "License request code: " + _requestCode + "\r\n";
          foreach (string key in Keys)
            body += key + ": " + values[key] + "\r\n";
          // The customer's mail is the sender when one was entered; otherwise VendorMail is both
          // sender and receiver.
          MailMessage mail = new MailMessage(values["Mail"].Length > 0 ? values["Mail"] : VendorMail, VendorMail,
            Program.AppName + " " + Program.Version + " - License request", body);
          // With a pickup directory, Send only writes the message as an .eml file into dir and
          // makes no network connection.
          SmtpClient smtp = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = dir };
          smtp.Send(mail);
          NotifyForm.Show(Resource.S_LicenseDlg_SendMail + ": " + dir);
        }
        catch (Exception err)
        {
          Trace.WriteLine($"{DateTime.Now}: Automail.send : {err.Message}");
          NotifyForm.Show(err.Message);
          // Returning before DialogResult is set keeps the dialog open for another try; the
          // customer data has already been saved.
          return;
        }
      }
      DialogResult = DialogResult.OK;
      Close();
    }

    private static string customerDataPath => Program.CommonAppFolderPath + "customer.txt";

    private static Dictionary<string, string> readCustomerData()
    {
      Dictionary<string, string> values = new Dictionary<string, string>();
      // A missing or unreadable file gives an empty dictionary, so the dialog opens with empty
      // fields.
      try
      {
        if (File.Exists(customerDataPath))
          foreach (string line in File.ReadAllLines(customerDataPath))
          {
            int i = line.IndexOf('=');
            // i > 0 skips lines without '=' and lines with an empty key. Only the first '=' splits
            // the line, so "Fax=1=2" gives Fax → "1=2".
            if (i > 0)
              values[line.Substring(0, i)] = line.Substring(i + 1);
          }
      }
      catch (Exception e)
      {
        Trace.WriteLine($"{DateTime.Now}: Automail.readCustomerData : {e.Message}");
      }
      return values;
    }

    private static void writeCustomerData(Dictionary<string, string> values)
    {
      List<string> lines = new List<string>();
      foreach (KeyValuePair<string, string> kv in values)
        lines.Add(kv.Key + "=" + kv.Value);
      File.WriteAllLines(customerDataPath, lines);
    }

    /// <summary>
    /// One value of the customer's data (Mail, Telefon, Fax, Strasse, PLZ, Stadt, Organisation);
    /// "" if it was never entered.
    /// </summary>
    public static string Kundenwert_suchen(string key)
    {
      return readCustomerData().TryGetValue(key, out string v) ? v : "";
    }
  }
}
