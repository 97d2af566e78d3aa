/*
 * Shows the license held in Program.License and lets the user change it through a fixed-size form.
 * On load, it fills the captions from Resource and copies the license state into the controls with
 * _stillLoading set, so that filling them does not write anything back. After that, each checkbox
 * or radio change rebuilds Program.License.UserFlags and shows the resulting UserString. Clicking
 * OK applies a changed license key after the user confirms it. Clicking OK or Cancel closes the
 * form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Mail;
using System.Security.Cryptography;

namespace NormeZo.License
{
  /// <summary>
  /// The dialog for administration of the license codes
  /// </summary>
  public class LicenseDialog : Form
  {
    #region Controls

    /// <summary>
    /// True from the constructor until the end of OnLoad; while it is set, licenseFlagChanged
    /// ignores the CheckedChanged events raised when updateControlsContent sets Checked.
    /// </summary>
    private bool _stillLoading;
    /// <summary>Required designer variable. Don't change its name!!!</summary>
    private System.ComponentModel.IContainer components;
    private Label labelNoKey;
    /// <summary>
    /// Holds all four checkboxes and all five radio buttons; because the radios share this one
    /// container, at most one of them is checked at a time.
    /// </summary>
    private FlowLayoutPanel flpLangs;
    private Label labelDesc1;
    private Panel panelSendToNormefen;
    /// <summary>
    /// Read-only; shows Program.License.UserString, and SendLicenseMail sends whatever this box
    /// holds.
    /// </summary>
    private TextBox textBoxSendToNormefen;
    private Label labelSendToNormefen;
    private Panel panelInputLicense;
    /// <summary>
    /// Pre-filled with the current key, so pressing OK without editing it changes nothing.
    /// </summary>
    private TextBox textBoxInputLicense;
    private Label labelInputLicense;
    private Button buttonOK;
    private Button buttonCancel;
    private CheckBox checkGameAddon1;
    private CheckBox checkNetwork;
    private CheckBox checkGameAddon2;
    private CheckBox checkFullVersion;
    private RadioButton radioButton30;
    private RadioButton radioButton60;
    private RadioButton radioButton90;
    private RadioButton radioButton180;
    private RadioButton radioButton360;
    private Label labelDesc2;
    private Button buttonSendMail;


    /// <summary>
    /// Its own small font is replaced by the constructor's loop, because it is a direct child of
    /// the form.
    /// </summary>
    private TextBox _infoText;
    private Button buttonSubscription;
    private Label labelDescSubscription;

    #endregion


    #region Methods
    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseDialog"/> class.
    /// </summary>
    public LicenseDialog()
    {
      // Must be set before InitializeComponent, which attaches the CheckedChanged handlers.
      _stillLoading = true;
      this.InitializeComponent();

      this.Font = Program.StandardFont;
      // Only the form's direct children get the font explicitly; controls inside the panels pick
      // it up from their parent unless they set their own.
      foreach (Control control in this.Controls)
      {
        control.Font = Program.StandardFont;
      }
    }

    #region Event dispatching

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      this.Text = Resource.S_LicenseDlg_Title;
      this.labelSendToNormefen.Text = Resource.S_LicenseDlg_labelSendToNormefen;
      // Builds a bold copy of the label's current font, which is the standard font inherited from
      // its panel.
      this.labelSendToNormefen.Font = new Font(labelSendToNormefen.Font, FontStyle.Bold);

      this.labelInputLicense.Text = Resource.S_LicenseDlg_labelInputLicense;
      this.labelInputLicense.Font = new Font(labelInputLicense.Font, FontStyle.Bold);
      this.buttonOK.Text = Resource.S_LicenseDlg_buttonOK;
      this.buttonCancel.Text = Resource.S_LicenseDlg_buttonCancel;
      this.checkGameAddon1.Text = Resource.S_LicenseDlg_checkBoxGameAddon1;
      this.checkGameAddon2.Text = Resource.S_LicenseDlg_checkBoxGameAddon2;

      this.checkFullVersion.Text = Resource.S_LicenseDlg_checkFullVersion;
      this.radioButton30.Text = Resource.S_LicenseDlg_radioButton30;
      this.radioButton60.Text = Resource.S_LicenseDlg_radioButton60;
      this.radioButton90.Text = Resource.S_LicenseDlg_radioButton90;
      this.radioButton180.Text = Resource.S_LicenseDlg_radioButton180;
      this.radioButton360.Text = Resource.S_LicenseDlg_radioButton360;
      this.checkNetwork.Text = Resource.S_LicenseDlg_checkBoxNetwork;
      this.labelDesc1.Text = Resource.S_LicenseDlg_labelDesc1;
      this.labelDesc2.Text = Resource.S_LicenseDlg_labelDesc2;
      this.labelDescSubscription.Text = Resource.S_LicenseDlg_labelDescSubscription;
      this.buttonSendMail.Text = Resource.S_LicenseDlg_SendMail;
      this.buttonSubscription.Text = Resource.S_LicenseDlg_SubscriptionBtn;

      labelNoKey.ForeColor = SystemColors.ControlText;

      // Runs only after every caption is set and while _stillLoading is still true, so copying the
      // license state into the controls does not feed back into UserFlags.
      this.updateControlsContent();

      _stillLoading = false;
    }

    /// <summary>Updates the controls content.</summary>
    private void updateControlsContent()
    {
      this.labelNoKey.Text = createLicenseStatusString();

      this.textBoxSendToNormefen.Text = Program.License.UserString;

      this.checkFullVersion.Checked = Program.License.IsFullLicense;
      this.checkNetwork.Checked = Program.License.IsNetworkLicenseValid;
      this.checkGameAddon1.Checked = Program.License.IsGameAddon1LicenseValid;
      this.checkGameAddon2.Checked = Program.License.IsGameAddon2LicenseValid;

      // When ExpirationMode matches none of the five time flags, all five radio buttons end up
      // unchecked.
      LicenseManager.Flags timeFlag = Program.License.ExpirationMode;
      this.radioButton30.Checked = (timeFlag == LicenseManager.Flags.FlagTime030);
      this.radioButton60.Checked = (timeFlag == LicenseManager.Flags.FlagTime060);
      this.radioButton90.Checked = (timeFlag == LicenseManager.Flags.FlagTime090);
      this.radioButton180.Checked = (timeFlag == LicenseManager.Flags.FlagTime180);
      this.radioButton360.Checked = (timeFlag == LicenseManager.Flags.FlagTime360);

      this.textBoxInputLicense.Text = Program.License.LicenseKey;
    }

    /// <summary>Creates the license status string.</summary>
    /// <returns></returns>
    private static string createLicenseStatusString()
    {
      // Adds one line each for add-on 1, add-on 2 and the subscription, then at most one network
      // line. For example, if the server is installed and the network license is invalid, the
      // result is StatusString plus four lines, the last being NoKeyNetwork02 formatted with the
      // Server text.
      string licenseInfo = Program.License.StatusString;

      if (Program.License.IsGameAddon1LicenseValid)
      {
        licenseInfo += "\r\n" + Resource.S_LicenseDlg_NoKeyAddOn01;
      }
      else
      {
        licenseInfo += "\r\n" + Resource.S_LicenseDlg_NoKeyAddOn02;
      }

      if (Program.License.IsGameAddon2LicenseValid)
      {
        licenseInfo += "\r\n" + Resource.S_LicenseDlg_NoKeyAddOn201;
      }
      else
      {
        licenseInfo += "\r\n" + Resource.S_LicenseDlg_NoKeyAddOn202;
      }

      if (Program.License.IsServiceSubscriptionLicenseValid)
      {
        // The end date is formatted with the current culture's short date pattern.
        licenseInfo += "\r\n" + string.Format(Resource.S_LicenseDlg_ServiceSubscription01,
          Program.License.SubscriptionEndDate.ToShortDateString());
      }
      else
      {
        licenseInfo += "\r\n" + Resource.S_LicenseDlg_ServiceSubscription02;
      }

      // When both the server and the client are installed, the Server wording is used.
      if (Program.IsNetworkServerInstalled || Program.IsNetworkClientInstalled)
      {
        if (Program.License.IsNetworkLicenseValid)
        {
          licenseInfo += "\r\n" + string.Format(Resource.S_LicenseDlg_NoKeyNetwork01,
            Program.IsNetworkServerInstalled ? Resource.S_LicenseDlg_Server : Resource.S_LicenseDlg_Client);
        }
        else
        {
          licenseInfo += "\r\n" + string.Format(Resource.S_LicenseDlg_NoKeyNetwork02,
            Program.IsNetworkServerInstalled ? Resource.S_LicenseDlg_Server : Resource.S_LicenseDlg_Client);
        }
      }
      else if (Program.License.IsNetworkLicenseValid)
      {
        licenseInfo += "\r\n" + Resource.S_LicenseDlg_NoKeyNetwork03;
      }

      return licenseInfo;
    }

    /// <summary>Licenses the flag changed.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void licenseFlagChanged(object sender, EventArgs e)
    {
      // Skips the events raised while OnLoad fills the controls.
      if (_stillLoading)
      {
        return;
      }
      // Assigning the property replaces the whole flag set, so an option the user cleared does not
      // carry over. The whole set is then rebuilt from the current control states. For example, if
      // Full version and 90 days are checked, the result is FlagTimeUnlimited | FlagFullVersion |
      // FlagTime090.
      Program.License.UserFlags = LicenseManager.Flags.FlagTimeUnlimited; // to trigger a update of licenses flags
      if (this.checkFullVersion.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagFullVersion;
      }
      if (this.checkGameAddon1.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagGameAddon1;
      }
      if (this.checkGameAddon2.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagGameAddon2;
      }
      if (this.checkNetwork.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagNetwork;
      }
      // Choosing another radio button raises CheckedChanged for both the old and the new button;
      // the handler runs each time, and the last run reflects the final selection.
      if (this.radioButton30.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagTime030;
      }
      if (this.radioButton60.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagTime060;
      }
      if (this.radioButton90.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagTime090;
      }
      if (this.radioButton180.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagTime180;
      }
      if (this.radioButton360.Checked)
      {
        Program.License.UserFlags |= LicenseManager.Flags.FlagTime360;
      }

      // Reads the string back after the flags change, so the box always matches the flags last
      // stored.
      this.textBoxSendToNormefen.Text = Program.License.UserString;
    }

    internal void SendLicenseMail()
    {
      // Shown modally, so this dialog waits until the mail window closes.
      Automail dlg = new Automail(textBoxSendToNormefen.Text, false);
      dlg.ShowDialog();
    }

    /// <summary>Handles the Click event of the buttonCancel control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void buttonCancel_Click(object sender, EventArgs e)
    {
      // Flag changes were already written to Program.License as they happened; closing here does
      // not undo them.
      this.Close();
    }

    /// <summary>Handles the Click event of the buttonOK control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      // The key is trimmed of spaces before comparing. An empty key, or one equal to the stored
      // key, skips the prompt and just closes.
      string licenseKey = this.textBoxInputLicense.Text;
      licenseKey = licenseKey.Trim();

      if ((licenseKey.Length > 0) && (licenseKey != Program.License.LicenseKey))
      {
        if (MessageBox.Show(Resource.S_LicenseDlg_OverwriteLicense,
          Resource.S_LicenseDlg_Title, MessageBoxButtons.YesNo,
          MessageBoxIcon.Question) == DialogResult.Yes)
        {
          // The key is assigned first, so the validity check and the status text that follow
          // describe the new key.
          Program.License.LicenseKey = licenseKey;
          if (Program.License.IsAlreadyUsedAndNoLongerValid)
          {
            MessageBox.Show(Resource.S_LicenseDlg_UsedKey + "\r\n\r\n" + createLicenseStatusString(),
              Resource.S_LicenseDlg_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          else
          {
            MessageBox.Show(Resource.S_LicenseDlg_Success + "\r\n\r\n" + createLicenseStatusString(),
              Resource.S_LicenseDlg_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
        }
      }

      // Runs whether the user answered Yes or No, so choosing No discards the typed key and still
      // closes.
      this.Close();
    }

    /// <summary>Handles the Click event of the buttonSendMail control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void buttonSendMail_Click(object sender, EventArgs e)
    {
      SendLicenseMail();
    }

    /// <summary>Handles the Click event of the buttonSubscription control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void buttonSubscription_Click(object sender, EventArgs e)
    {
      // Modal; this dialog's status label is not refreshed after the subscription dialog closes.
      LicenseSubscriptionDialog dlg = new LicenseSubscriptionDialog();
      dlg.ShowDialog();
    }

    private void label1_Click(object sender, EventArgs e)
    {
    }

    #endregion
    #region Dispose, Windows Designer

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components is never assigned in the code shown here, so the null check keeps disposal from
      // throwing.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      // Lets Form dispose the child controls and the window handle.
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.labelNoKey = new System.Windows.Forms.Label();
      this.flpLangs = new System.Windows.Forms.FlowLayoutPanel();
      this.checkFullVersion = new System.Windows.Forms.CheckBox();
      this.checkGameAddon1 = new System.Windows.Forms.CheckBox();
      this.checkGameAddon2 = new System.Windows.Forms.CheckBox();
      this.checkNetwork = new System.Windows.Forms.CheckBox();
      this.radioButton90 = new System.Windows.Forms.RadioButton();
      this.radioButton30 = new System.Windows.Forms.RadioButton();
      this.radioButton60 = new System.Windows.Forms.RadioButton();
      this.radioButton180 = new System.Windows.Forms.RadioButton();
      this.radioButton360 = new System.Windows.Forms.RadioButton();
      this.labelDesc1 = new System.Windows.Forms.Label();
      this.panelSendToNormefen = new System.Windows.Forms.Panel();
      this.textBoxSendToNormefen = new System.Windows.Forms.TextBox();
      this.labelSendToNormefen = new System.Windows.Forms.Label();
      this.panelInputLicense = new System.Windows.Forms.Panel();
      this.textBoxInputLicense = new System.Windows.Forms.TextBox();
      this.labelInputLicense = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonSendMail = new System.Windows.Forms.Button();
      this.labelDesc2 = new System.Windows.Forms.Label();
      this._infoText = new System.Windows.Forms.TextBox();
      this.buttonSubscription = new System.Windows.Forms.Button();
      this.labelDescSubscription = new System.Windows.Forms.Label();
      this.flpLangs.SuspendLayout();
      this.panelSendToNormefen.SuspendLayout();
      this.panelInputLicense.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelNoKey
      // 
      this.labelNoKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelNoKey.AutoEllipsis = true;
      this.labelNoKey.ForeColor = System.Drawing.SystemColors.ControlText;
      this.labelNoKey.Location = new System.Drawing.Point(13, 8);
      this.labelNoKey.Name = "labelNoKey";
      this.labelNoKey.Size = new System.Drawing.Size(412, 96);
      this.labelNoKey.TabIndex = 0;
      this.labelNoKey.Text = "labelNoKey";
      // 
      // flpLangs
      // 
      this.flpLangs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.flpLangs.AutoSize = true;
      this.flpLangs.Controls.Add(this.checkFullVersion);
      this.flpLangs.Controls.Add(this.checkGameAddon1);
      this.flpLangs.Controls.Add(this.checkGameAddon2);
      this.flpLangs.Controls.Add(this.checkNetwork);
      this.flpLangs.Controls.Add(this.radioButton30);
      this.flpLangs.Controls.Add(this.radioButton60);
      this.flpLangs.Controls.Add(this.radioButton90);
      this.flpLangs.Controls.Add(this.radioButton180);
      this.flpLangs.Controls.Add(this.radioButton360);
      this.flpLangs.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.flpLangs.Location = new System.Drawing.Point(18, 104);
      this.flpLangs.Name = "flpLangs";
      this.flpLangs.Size = new System.Drawing.Size(402, 115);
      this.flpLangs.TabIndex = 2;
      // 
      // checkFullVersion
      // 
      this.checkFullVersion.AutoSize = true;
      this.checkFullVersion.Location = new System.Drawing.Point(8, 3);
      this.checkFullVersion.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.checkFullVersion.Name = "checkFullVersion";
      this.checkFullVersion.Size = new System.Drawing.Size(107, 17);
      this.checkFullVersion.TabIndex = 3;
      this.checkFullVersion.Text = "checkFullVersion";
      this.checkFullVersion.UseVisualStyleBackColor = true;
      this.checkFullVersion.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // checkGameAddon1
      // 
      this.checkGameAddon1.AutoSize = true;
      this.checkGameAddon1.Location = new System.Drawing.Point(8, 26);
      this.checkGameAddon1.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.checkGameAddon1.Name = "checkGameAddon1";
      this.checkGameAddon1.Size = new System.Drawing.Size(139, 17);
      this.checkGameAddon1.TabIndex = 0;
      this.checkGameAddon1.Text = "checkBoxGameAddon1";
      this.checkGameAddon1.UseVisualStyleBackColor = true;
      this.checkGameAddon1.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // checkGameAddon2
      // 
      this.checkGameAddon2.AutoSize = true;
      this.checkGameAddon2.Location = new System.Drawing.Point(8, 49);
      this.checkGameAddon2.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.checkGameAddon2.Name = "checkGameAddon2";
      this.checkGameAddon2.Size = new System.Drawing.Size(139, 17);
      this.checkGameAddon2.TabIndex = 2;
      this.checkGameAddon2.Text = "checkBoxGameAddon2";
      this.checkGameAddon2.UseVisualStyleBackColor = true;
      this.checkGameAddon2.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // checkNetwork
      // 
      this.checkNetwork.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.checkNetwork.AutoSize = true;
      this.flpLangs.SetFlowBreak(this.checkNetwork, true);
      this.checkNetwork.Location = new System.Drawing.Point(8, 72);
      this.checkNetwork.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.checkNetwork.Name = "checkNetwork";
      this.checkNetwork.Size = new System.Drawing.Size(114, 17);
      this.checkNetwork.TabIndex = 1;
      this.checkNetwork.Text = "checkBoxNetwork";
      this.checkNetwork.UseVisualStyleBackColor = true;
      this.checkNetwork.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // radioButton90
      // 
      this.radioButton90.AutoSize = true;
      this.radioButton90.Location = new System.Drawing.Point(163, 49);
      this.radioButton90.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.radioButton90.Name = "radioButton90";
      this.radioButton90.Size = new System.Drawing.Size(115, 17);
      this.radioButton90.TabIndex = 6;
      this.radioButton90.TabStop = true;
      this.radioButton90.Text = "radioButton90Days";
      this.radioButton90.UseVisualStyleBackColor = true;
      this.radioButton90.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // radioButton30
      // 
      this.radioButton30.AutoSize = true;
      this.radioButton30.Location = new System.Drawing.Point(163, 3);
      this.radioButton30.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.radioButton30.Name = "radioButton30";
      this.radioButton30.Size = new System.Drawing.Size(115, 17);
      this.radioButton30.TabIndex = 4;
      this.radioButton30.TabStop = true;
      this.radioButton30.Text = "radioButton30Days";
      this.radioButton30.UseVisualStyleBackColor = true;
      this.radioButton30.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // radioButton60
      // 
      this.radioButton60.AutoSize = true;
      this.radioButton60.Location = new System.Drawing.Point(163, 26);
      this.radioButton60.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.radioButton60.Name = "radioButton60";
      this.radioButton60.Size = new System.Drawing.Size(115, 17);
      this.radioButton60.TabIndex = 5;
      this.radioButton60.TabStop = true;
      this.radioButton60.Text = "radioButton60Days";
      this.radioButton60.UseVisualStyleBackColor = true;
      this.radioButton60.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // radioButton180
      // 
      this.radioButton180.AutoSize = true;
      this.radioButton180.Location = new System.Drawing.Point(163, 72);
      this.radioButton180.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.radioButton180.Name = "radioButton180";
      this.radioButton180.Size = new System.Drawing.Size(121, 17);
      this.radioButton180.TabIndex = 7;
      this.radioButton180.TabStop = true;
      this.radioButton180.Text = "radioButton180Days";
      this.radioButton180.UseVisualStyleBackColor = true;
      this.radioButton180.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // radioButton360
      // 
      this.radioButton360.AutoSize = true;
      this.radioButton360.Location = new System.Drawing.Point(163, 95);
      this.radioButton360.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
      this.radioButton360.Name = "radioButton360";
      this.radioButton360.Size = new System.Drawing.Size(121, 17);
      this.radioButton360.TabIndex = 8;
      this.radioButton360.TabStop = true;
      this.radioButton360.Text = "radioButton360Days";
      this.radioButton360.UseVisualStyleBackColor = true;
      this.radioButton360.CheckedChanged += new System.EventHandler(this.licenseFlagChanged);
      // 
      // labelDesc1
      // 
      this.labelDesc1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelDesc1.AutoEllipsis = true;
      this.labelDesc1.Location = new System.Drawing.Point(13, 253);
      this.labelDesc1.Name = "labelDesc1";
      this.labelDesc1.Size = new System.Drawing.Size(411, 66);
      this.labelDesc1.TabIndex = 3;
      this.labelDesc1.Text = "labelDesc1";
      // 
      // panelSendToNormefen
      // 
      this.panelSendToNormefen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panelSendToNormefen.AutoSize = true;
      this.panelSendToNormefen.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelSendToNormefen.Controls.Add(this.textBoxSendToNormefen);
      this.panelSendToNormefen.Controls.Add(this.labelSendToNormefen);
      this.panelSendToNormefen.Location = new System.Drawing.Point(13, 222);
      this.panelSendToNormefen.Name = "panelSendToNormefen";
      this.panelSendToNormefen.Size = new System.Drawing.Size(411, 27);
      this.panelSendToNormefen.TabIndex = 4;
      // 
      // textBoxSendToNormefen
      // 
      this.textBoxSendToNormefen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxSendToNormefen.Location = new System.Drawing.Point(138, 4);
      this.textBoxSendToNormefen.Name = "textBoxSendToNormefen";
      this.textBoxSendToNormefen.ReadOnly = true;
      this.textBoxSendToNormefen.Size = new System.Drawing.Size(263, 20);
      this.textBoxSendToNormefen.TabIndex = 1;
      this.textBoxSendToNormefen.Text = "textBoxSendToNormefen";
      this.textBoxSendToNormefen.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // labelSendToNormefen
      // 
      this.labelSendToNormefen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.labelSendToNormefen.Location = new System.Drawing.Point(4, 5);
      this.labelSendToNormefen.Name = "labelSendToNormefen";
      this.labelSendToNormefen.Size = new System.Drawing.Size(182, 13);
      this.labelSendToNormefen.TabIndex = 0;
      this.labelSendToNormefen.Text = "labelSendToNormefen";
      this.labelSendToNormefen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // panelInputLicense
      // 
      this.panelInputLicense.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.panelInputLicense.AutoSize = true;
      this.panelInputLicense.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelInputLicense.Controls.Add(this.textBoxInputLicense);
      this.panelInputLicense.Controls.Add(this.labelInputLicense);
      this.panelInputLicense.Location = new System.Drawing.Point(10, 562);
      this.panelInputLicense.Name = "panelInputLicense";
      this.panelInputLicense.Size = new System.Drawing.Size(431, 27);
      this.panelInputLicense.TabIndex = 5;
      // 
      // textBoxInputLicense
      // 
      this.textBoxInputLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxInputLicense.Location = new System.Drawing.Point(138, 4);
      this.textBoxInputLicense.Name = "textBoxInputLicense";
      this.textBoxInputLicense.Size = new System.Drawing.Size(266, 20);
      this.textBoxInputLicense.TabIndex = 1;
      this.textBoxInputLicense.Text = "textBoxInputLicense";
      this.textBoxInputLicense.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // labelInputLicense
      // 
      this.labelInputLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.labelInputLicense.Location = new System.Drawing.Point(4, 6);
      this.labelInputLicense.Name = "labelInputLicense";
      this.labelInputLicense.Size = new System.Drawing.Size(202, 13);
      this.labelInputLicense.TabIndex = 0;
      this.labelInputLicense.Text = "labelInputLicense";
      this.labelInputLicense.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(228, 604);
      this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 16, 3, 16);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(119, 23);
      this.buttonOK.TabIndex = 6;
      this.buttonOK.Text = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(75, 604);
      this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 16, 3, 16);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(106, 23);
      this.buttonCancel.TabIndex = 7;
      this.buttonCancel.Text = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonSendMail
      // 
      this.buttonSendMail.Location = new System.Drawing.Point(291, 339);
      this.buttonSendMail.Margin = new System.Windows.Forms.Padding(2);
      this.buttonSendMail.Name = "buttonSendMail";
      this.buttonSendMail.Size = new System.Drawing.Size(123, 24);
      this.buttonSendMail.TabIndex = 8;
      this.buttonSendMail.Text = "buttonSendMail";
      this.buttonSendMail.UseVisualStyleBackColor = true;
      this.buttonSendMail.Click += new System.EventHandler(this.buttonSendMail_Click);
      // 
      // labelDesc2
      // 
      this.labelDesc2.AutoEllipsis = true;
      this.labelDesc2.Location = new System.Drawing.Point(8, 326);
      this.labelDesc2.Name = "labelDesc2";
      this.labelDesc2.Size = new System.Drawing.Size(240, 56);
      this.labelDesc2.TabIndex = 9;
      this.labelDesc2.Text = "labelDesc2";
      // 
      // _infoText
      // 
      this._infoText.BackColor = System.Drawing.SystemColors.Control;
      this._infoText.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._infoText.CausesValidation = false;
      this._infoText.Font = new System.Drawing.Font("Tahoma", 7F);
      this._infoText.Location = new System.Drawing.Point(13, 466);
      this._infoText.Multiline = true;
      this._infoText.Name = "_infoText";
      this._infoText.ReadOnly = true;
      this._infoText.Size = new System.Drawing.Size(167, 90);
      this._infoText.TabIndex = 10;
      this._infoText.Text = "Example Devices Ltd\r\nSample Road 1\r\n00000 Sampletown\r\nPhone: +00 0000 0" +
          "0000 - 0; Fax: -00\r\nEmail: service@vendor.example\r\nwww.vendor.example";
      this._infoText.WordWrap = false;
      // 
      // buttonSubscription
      // 
      this.buttonSubscription.Location = new System.Drawing.Point(291, 406);
      this.buttonSubscription.Margin = new System.Windows.Forms.Padding(2);
      this.buttonSubscription.Name = "buttonSubscription";
      this.buttonSubscription.Size = new System.Drawing.Size(123, 24);
      this.buttonSubscription.TabIndex = 11;
      this.buttonSubscription.Text = "buttonSubscription";
      this.buttonSubscription.UseVisualStyleBackColor = true;
      this.buttonSubscription.Click += new System.EventHandler(this.buttonSubscription_Click);
      // 
      // labelDescSubscription
      // 
      this.labelDescSubscription.AutoEllipsis = true;
      this.labelDescSubscription.Location = new System.Drawing.Point(10, 398);
      this.labelDescSubscription.Name = "labelDescSubscription";
      this.labelDescSubscription.Size = new System.Drawing.Size(240, 40);
      this.labelDescSubscription.TabIndex = 12;
      this.labelDescSubscription.Text = "labelDescr Subscription";
      this.labelDescSubscription.Click += new System.EventHandler(this.label1_Click);
      // 
      // LicenseDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(438, 647);
      this.Controls.Add(this.labelDescSubscription);
      this.Controls.Add(this.buttonSubscription);
      this.Controls.Add(this._infoText);
      this.Controls.Add(this.labelDesc2);
      this.Controls.Add(this.buttonSendMail);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.panelInputLicense);
      this.Controls.Add(this.panelSendToNormefen);
      this.Controls.Add(this.labelDesc1);
      this.Controls.Add(this.flpLangs);
      this.Controls.Add(this.labelNoKey);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.Name = "LicenseDialog";
      this.ShowIcon = false;
      this.Text = "License";
      this.flpLangs.ResumeLayout(false);
      this.flpLangs.PerformLayout();
      this.panelSendToNormefen.ResumeLayout(false);
      this.panelSendToNormefen.PerformLayout();
      this.panelInputLicense.ResumeLayout(false);
      this.panelInputLicense.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    #endregion
    #endregion
  }
}
