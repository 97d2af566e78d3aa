/*
 * Shows the MBP input tab and its status line. The constructor builds the layout, creates the
 * manager, which needs this view, and only then fills the controls from that manager. The status
 * message covers four cases: input not used, board absent, no channel selected, or ready, with the
 * two problem cases in red. The manager calls deviceStatusChanged when the board arrives or
 * leaves, which refreshes the message and reports a change in readiness.
 */
using System.Drawing;
using System.Windows.Forms;
using Helper;
using NormeZo.DeviceInput;

namespace NormeZo.MbpInput {
    public partial class MbpInputConnectionView: InputDataConnectionView {

        public MbpInputConnectionView(): base() {
            InitializeComponent();
            // This must come before initializeGuiControlsFromManager, which reads Manager.
            Manager = new MbpInputConnectionManager(this);
            initializeGuiControlsFromManager();
        }

        public override void initializeGuiControlsFromManager() {
            base.initializeGuiControlsFromManager();
            setStatusMessage();
        }

        public override string getTabName() {
            return  ("MBP");
        }

        public override void prepareRecording() {
            Auxiliary.WriteLine(11, "MbpInputConnectionView.prepareRecording 000");
            base.prepareRecording();
            Auxiliary.WriteLine(11, "MbpInputConnectionView.prepareRecording 999");
        }

        protected override void setStatusMessage() {
            // Absent board and no selected channel are shown in red; an unused input and a ready
            // state use the default colour.
            if (Manager.IsUsed) {
                if (Manager.isReadyForMeasurement()) {
                    bool anyChSelsected = false;

                    // The search stops at the first used channel, since one is enough for a
                    // measurement.
                    foreach (DeviceInput.ChannelInputViewController.ViewProperties p in Properties.ChannelPropertyList) {
                        if (p.IsUsed) {
                            anyChSelsected = true;
                            break;
                        }
                    }
                    if (anyChSelsected) { 
                        setStatusMessage(Resource.S_MbpInputConnectionView001);
                    }
                    else {
                        setStatusMessage(Resource.S_MbpInputConnectionView002, Color.Red);
                    }
                } else {
                    setStatusMessage(Resource.S_MbpInputConnectionView003, Color.Red);
                }
            }
            else {
                setStatusMessage(Resource.S_MbpInputConnectionView004);
            }
        }

        /// <summary>
        /// Called from the manager's board arrival and removal handlers, so listeners re-check
        /// readiness after the status text is updated.
        /// </summary>
        internal void deviceStatusChanged() {
            setStatusMessage();
            OnChangedConnection(ChangeMode.ReadyForMeasurement);
        }

        public override void startRecording() {
            Auxiliary.logprint(11, "MbpInputConnectionView.startRecording 000");
            base.startRecording();
            Auxiliary.logprint(11, "MbpInputConnectionView.startRecording 999");
        }
        public override void stopRecording() {
            Auxiliary.logprint(11, "MbpInputConnectionView.stopRecording 000");
            base.stopRecording();
            Auxiliary.logprint(11, "MbpInputConnectionView.stopRecording 999");
        }

        protected override void Dispose(bool disposing) {
            // Frees the designer's components before the base class disposes the control.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
