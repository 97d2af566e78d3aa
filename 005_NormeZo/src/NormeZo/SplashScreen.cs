using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace NormeZo
{
    public partial class SplashScreen : Form
    {

        private Timer _closeTimer;

        private MainWindow mainWindow;


        /// <summary>
        /// displayTime is used unchanged as the timer interval in milliseconds. The license state
        /// shown here is read from Program.License.
        /// </summary>
        public SplashScreen(int displayTime, bool isLicenseValid, MainWindow mainWindow)
        {
            InitializeComponent();

            _labelNormefen.Text = Program.Resource.GetString("S_SplashScreen_labelNormefen_Text", Program.Culture);

            _labelVersion.Text = Resource.S_MainWindow_Version + " " + Program.Version;

            _labelAddons.Text = "";
            // The first line names the edition, and two blank lines then separate it from the
            // add-on list.
            if (Program.License.IsFullLicense)
            {
                _labelAddons.Text = Resource.S_SplashScreen_FullVersion;
            }



            else
            {
                _labelAddons.Text = Resource.S_SplashScreen_LightVersion;
            }

            _labelAddons.Text += System.Environment.NewLine + System.Environment.NewLine + Resource.S_SplashScreen_labelAddon1_Text_Part_1;
            _labelAddons.Text += System.Environment.NewLine + Resource.S_SplashScreen_labelAddon1_Text_Part_2;
            // An add-on is marked unlicensed when either the overall license or that add-on's own
            // license is invalid.
            if (!Program.License.IsLicenseValid || !Program.License.IsGameAddon1LicenseValid)
            {
                _labelAddons.Text += " " + Resource.S_SplashScreen_labelAddon1_Unlicensed_Text;
            }
            _labelAddons.Text += System.Environment.NewLine + Resource.S_SplashScreen_labelAddon2_Text_Part_2;
            if (!Program.License.IsLicenseValid || !Program.License.IsGameAddon2LicenseValid)
            {
                _labelAddons.Text += " " + Resource.S_SplashScreen_labelAddon2_Unlicensed_Text;
            }
            // Client and server exclude each other here: when the client is installed, the server
            // line is never added. Only the server line gets a license check.
            if (Program.IsNetworkClientInstalled)
            {
                _labelAddons.Text += System.Environment.NewLine + Resource.S_SplashScreen_labelNetworkClient;
            }
            else if (Program.IsNetworkServerInstalled)
            {
                _labelAddons.Text += System.Environment.NewLine + Resource.S_SplashScreen_labelNetworkServer;

                if (!Program.License.IsLicenseValid || !Program.License.IsNetworkLicenseValid)
                {
                    _labelAddons.Text += " " + Resource.S_SplashScreen_labelNetwork_Unlicensed_Text;
                }
            }

            this.mainWindow = mainWindow;

            

            this.BackgroundImage = NormeZo.Properties.Resources.splash_evdetia_1;
            
            _labelAddons.Visible = true;

            // The timer is created here but started in the Shown handler. Being a Windows Forms
            // timer, its Tick runs on the UI thread.
            _closeTimer = new Timer();
            _closeTimer.Interval = displayTime;
            _closeTimer.Tick += new EventHandler(_closeTimer_Tick);
        }

        void _closeTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void SplashScreen_Shown(object sender, EventArgs e)
        {
            _closeTimer.Start();
        }

        private void SplashScreen_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void _labelNormefen_Click(object sender, EventArgs e)
        {
            
        }

        private void _labelVersion_Click(object sender, EventArgs e)
        {

        }
    }
}
