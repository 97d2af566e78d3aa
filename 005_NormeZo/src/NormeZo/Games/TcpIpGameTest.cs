/*
 * Concrete TCP/IP game that adds loading: load builds or reuses the options panel, fills it from
 * stored XML, applies license and sensitivity settings, resets score and timers and creates the
 * player sprite, flagging the game loadable only when every step succeeds.
 */
using System;
using System.Xml.Linq;

namespace NormeZo.Games
{
    internal class TcpIpGameTest : TcpIpGame
    {
        public TcpIpGameTest(string userFriendlyName, string description, string shortName, string pathOfGameExecutable, Type optionsType) :
            base(userFriendlyName, description, shortName, pathOfGameExecutable, optionsType)
        {
        }

        public override void load(XElement options, bool loadComplete)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}: TcpIpGameTest.load 000", DateTime.Now));

            IsCompletelyLoaded = false; // if exception occurs the game is flagged as not loadable

            try
            {
                // The panel is created only on the first load; later calls reuse it and just
                // refill it from the passed options.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new TcpIpGameAdvancedOptions();
                    ((AdvancedOptions as TcpIpGameAdvancedOptions)).optionsReferDatabaseInformation();
                }

                (AdvancedOptions as TcpIpGameAdvancedOptions).fillOptions(AdvancedOptions as TcpIpGameAdvancedOptions, options);

                // Without a full license the checkbox is forced off and disabled, so the later
                // read of it sets individual sensitivity to false.
                if (!Program.License.IsFullLicense)
                {
                    UseIndividualSensitivity = false;

                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                (AdvancedOptions as TcpIpGameAdvancedOptions).optionsReferDatabaseInformation();

                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += new EventHandler(SensitivityChanged);
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(UseIndividualSensitivityChanged);

                UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;

                Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                _playerScore = 0;
                // Both timers start at zero; update adds elapsed milliseconds to the end timer
                // only while an ending condition holds.
                _gameTime = new GameTime(0, 0, 0);
                _gameTime.changeFormat(false, true, true);
                _gameEndTimer = new GameTime(0, 0, 0);

                // Sprite erzeugen
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(25, 25);

                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);

                g.FillRectangle(System.Drawing.Brushes.Red, 0, 0, bmp.Width, bmp.Height);

                // draw centres this 25×25 sprite on the position: at (0.5, 0.5) in an 800×600 area
                // it lands at (388, 288), as 25/2 is 12.
                _player = new GameEntity(bmp);

                IsCompletelyLoaded = true;
            }
            catch
            {
                // Any exception above is swallowed; this flag is the only sign of failure.
                IsCompletelyLoaded = false;
            }
            }// load
        }// class
}// namespace
