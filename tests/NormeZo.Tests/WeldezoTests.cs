using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NormeZo.DeviceInput;
using NormeZo.DeviceInput.WELDEZO_DeviceInput;
using WeldezoManagerDll;
using Xunit;

namespace NormeZo.Tests
{
    [Collection("Program")]
    public class WeldezoTests
    {
        private const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance;

        private static WeldezoConnectionView biographView() => ProgramFixture.Ui(() =>
        {
            var tabs = (TabControl)typeof(InputDataModuleView).GetField("_tabControl1", Field).GetValue(Program.MainWnd.InputDataModule);
            return tabs.TabPages.Cast<TabPage>().Single(t => t.Text == "Biograph").Controls.OfType<WeldezoConnectionView>().Single();
        });

        private static WeldezoManager programsWeldezoManager(WeldezoConnectionView view) =>
            (WeldezoManager)typeof(WeldezoConnectionManager).GetField("_weldezoManager", Field).GetValue(view.Manager);

        private static void waitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void BiographTabShowsTheHostProgramNotInstalledAndNotConnected()
        {
            WeldezoConnectionView view = biographView();
            var manager = (WeldezoConnectionManager)view.Manager;
            WeldezoManager weldezo = programsWeldezoManager(view);

            Assert.False(WeldezoManager.IsWeldezoInstalled);
            Assert.Equal(WeldezoManager.WeldezoLang.Unkown, WeldezoManager.WeldezoLanguage);
            Assert.False(weldezo.IsConnected);
            Assert.False(weldezo.IsWeldezoRunning);
            Assert.Equal(WeldezoManager.TConnectionState.BiographNotRunning, weldezo.ConnectionState);
            ProgramFixture.Ui(() =>
            {
                Assert.False(manager.IsUsed);
                Assert.True(manager.isReadyForMeasurement());  // an unused input does not hold a reading back
                Assert.False(((CheckBox)typeof(InputDataConnectionView).GetField("_controlConnectionIsUsed", Field).GetValue(view)).Enabled);
                ComboBox favorites = view.Controls.OfType<ComboBox>().Single();
                Assert.False(favorites.Enabled);
                Assert.Empty(favorites.Items);
                Assert.Equal(Resource.S_WeldezoConnectionView004, ((TextBox)typeof(InputDataConnectionView).GetField("_ctrlStatusMessage", Field).GetValue(view)).Text);
            });
        }

        private static byte[] record(char type, params object[] values)
        {
            var bytes = new List<byte> { (byte)type };
            foreach (object v in values)
                bytes.AddRange(v is float f ? BitConverter.GetBytes(f) : BitConverter.GetBytes((int)v));
            return bytes.ToArray();
        }

        [Fact]
        public void ConnectionInstrumentDeliversTheHostsSamplesThroughTheNativeClient()
        {
            WeldezoManager weldezo = programsWeldezoManager(biographView());
            // The host's connection instrument, on the port the native client stand-in connects to.
            var host = new TcpListener(IPAddress.Loopback, 21480);
            host.Start();
            try
            {
                Assert.True(weldezo.connectServer());
                using (Socket peer = host.AcceptSocket())
                {
                    Assert.True(weldezo.IsConnected);
                    // Channel 0 in full format (128 Hz), channel 1 boolean (16 Hz); session running, stream started.
                    peer.Send(record('F', 2, 1, 1, 3, 0f, 100f, 0f, 0f, 1, 1, 1, 0f, 1f, 0f, 0f));
                    peer.Send(record('S', 1).Concat(record('B')).ToArray());
                    waitFor(() => weldezo.NbChannels == 2);
                    Assert.True(weldezo.isChannelFormat_Full(0));
                    Assert.Equal(100.0, weldezo.getChannelScaleMax(0));
                    Assert.True(weldezo.isChannelFormat_Bool(1));

                    // A block of only 1s is the host's time-out marker and is not kept.
                    peer.Send(record('D', 1, 3, 1f, 1f, 1f).Concat(record('D', 0, 3, 5f, 6f, 7.5f)).ToArray());
                    waitFor(() => weldezo.MsgChannelNewSamples(0));
                    var samples = weldezo.getReceivedSamples(0);
                    Assert.Equal(new[] { 5.0, 6.0, 7.5 }, samples.Select(s => s.Value));
                    Assert.Equal(new[] { 1 / 128.0, 2 / 128.0, 3 / 128.0 }, samples.Select(s => s.Time));
                    Assert.False(weldezo.MsgChannelNewSamples(1));

                    peer.Send(record('D', 1, 2, 0f, 1f));
                    waitFor(() => weldezo.MsgChannelNewSamples(1));
                    Assert.Equal(new[] { 1 / 16.0, 2 / 16.0 }, weldezo.getReceivedSamples(1).Select(s => s.Time));
                    // The host program's windows are not there, which decides the manager's state.
                    Assert.Equal(WeldezoManager.TConnectionState.BiographNotRunning, weldezo.ConnectionState);
                }
                // The host drops the link: the instrument connects again by itself and reads the new formats.
                var accept = host.AcceptSocketAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(5)), "no reconnect");
                using (Socket peer = accept.Result)
                {
                    // the host waits until the instrument has reset its channels for the new link; a tick of the
                    // timer can read the new formats before that reset, which then drops them
                    waitFor(() => weldezo.NbChannels == 0);
                    peer.Send(record('F', 1, 1, 1, 2, 0f, 0f, 0f, 0f).Concat(record('D', 0, 1, 42f)).ToArray());
                    waitFor(() => weldezo.NbChannels == 1 && weldezo.MsgChannelNewSamples(0));
                    Assert.True(weldezo.isChannelFormat_Percentage(0));
                    Assert.Equal(42.0, weldezo.getReceivedSamples(0).Single().Value);
                }
            }
            finally
            {
                // the host goes first: the instrument's timer, which reconnects a lost link, finds nobody to reconnect to
                host.Stop();
                weldezo.disconnectServer();
            }
            Assert.False(weldezo.IsConnected);
        }
    }
}
