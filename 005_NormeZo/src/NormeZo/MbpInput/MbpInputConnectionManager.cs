/*
 * Turns balance-board positions into four recorded channels: X, Y, speed and sway. The constructor
 * subscribes to board arrival and removal so the view can refresh its status, except when
 * InputDataModule is set. createInitialChannelList registers the channels and keeps their IDs.
 * startRecording resets the previous position and the running time, then hooks newDataForMbpChart
 * to NewData until stopRecording unhooks it. Each incoming point is centred, scaled and stamped
 * with a time that advances by 1/125 s per sample.
 */
using NormeZo.DeviceInput;
using NormeZo.MbpDevice;

namespace NormeZo.MbpInput {

    class MbpInputConnectionManager: InputDataConnectionManager {
        /// <summary>
        /// One sample period at 125 samples per second, which is 8 ms and matches the 125.0 rate
        /// given to each channel below.
        /// </summary>
        private const float TimeStep = 1f/125; //0.008f;
        private float _oldX;
        private float _oldY;

        string IdChannel_X = "";
        string IdChannel_Y = "";
        string IdChannel_Speed = "";
        string IdChannel_Sway = "";

        /// <summary>
        /// Timestamp for the next sample: it starts at one TimeStep and grows by TimeStep after
        /// each sample.
        /// </summary>
        float _timeStep = 1f/125;

        public MbpInputConnectionManager(InputDataConnectionView view):base(view, "MBP") {
            if (Program.MainWnd.InputDataModule != null) return; // viewers of stored sessions do not follow the board
            Program.MainWnd.BalanceBoard.DeviceArrived += deviceArrived;
            Program.MainWnd.BalanceBoard.DeviceRemoved += deviceRemoved;
        }

        void deviceRemoved(object sender, System.EventArgs args) {
            ((MbpInputConnectionView) View).deviceStatusChanged();
        }

        void deviceArrived(object sender, System.EventArgs args) {
            ((MbpInputConnectionView) View).deviceStatusChanged();
        }

        /// <summary>
        /// An unused input never holds back a measurement; a used one is ready only while the board
        /// is present.
        /// </summary>
        internal override bool isReadyForMeasurement() {
            if (!IsUsed)
                return true;
            Helper.Auxiliary.logprint(11, string.Format("HegConnectionManger.isReadyForMeasurement 000 : return {0}", Program.MainWnd.BalanceBoard.IsDevicePresent));
            return Program.MainWnd.BalanceBoard.IsDevicePresent;
        }

        internal override void createInitialChannelList() {
            Helper.Auxiliary.logprint(11, "MbpInputConnectionManager.createInitialChannelList 000");
            channelList_Clear();

            // The IDs returned here are the keys that newDataForMbpChart uses to add samples, so
            // this must run before recording starts.
            IdChannel_X = channelList_Add("X", "001", 125.0, "mm");
            IdChannel_Y = channelList_Add("Y", "002", 125.0, "mm");
            IdChannel_Speed = channelList_Add(Resource.S_MbpInputConnectionManager1, "003", 125.0, "mm/s");
            IdChannel_Sway = channelList_Add(Resource.S_MbpInputConnectionManager2, "004", 125.0, "mm");

            Helper.Auxiliary.logprint(11, "MbpInputConnectionManager.createInitialChannelList 999");
        }

        public override void startRecording() {
            Helper.Auxiliary.logprint(11, "MbpInputConnectionManager.startRecording 000");
            // The base class starts first, then the position and time are reset so the first
            // sample is stamped at 0.008 s.
            base.startRecording();
             _oldX = 0;
             _oldY = 0;
             _timeStep = TimeStep;
            Program.MainWnd.BalanceBoard.NewData += newDataForMbpChart;
            Helper.Auxiliary.logprint(11, "MbpInputConnectionManager.startRecording 999");
        }

        public override void stopRecording() {
            Program.MainWnd.BalanceBoard.NewData -= newDataForMbpChart;
            base.stopRecording();
        }

        public void newDataForMbpChart(object sender, MbpDevice.NewDataEventArgs a) {
            float X = a.Data.X;
            float Y = a.Data.Y;

            // center is 0, 0
            X -= Program.MainWnd.BalanceBoard.HardwareBounds.Width/2;
            // Subtracting half the hardware width or height moves the centre to 0,0; the factor
            // -0.1 flips the sign and scales by one tenth.
            X *= -0.1f;
            Y -= Program.MainWnd.BalanceBoard.HardwareBounds.Height/2;
            Y *= -0.1f;

            addSampleToChannelByUniqueID(IdChannel_X, new InputDataStorageChannelSample(_timeStep, X));
            addSampleToChannelByUniqueID(IdChannel_Y, new InputDataStorageChannelSample(_timeStep, Y));

            // Distance moved since the last sample divided by the time step, in mm per second; the
            // first sample measures from the centre, 0,0.
            float channelSpeed = (float)System.Math.Sqrt((_oldY - Y) * (_oldY - Y) + (_oldX - X) * (_oldX - X)) / TimeStep;
            // Sway is the distance from the centre: for X = 3 and Y = 4 it is 5 mm, and coming
            // from 0,0 the speed for that sample is 5 / 0.008 = 625 mm/s.
            float channelSway = (float)System.Math.Sqrt((Y) * (Y) + (X) * (X));

            addSampleToChannelByUniqueID(IdChannel_Speed, new InputDataStorageChannelSample(_timeStep, channelSpeed));
            addSampleToChannelByUniqueID(IdChannel_Sway, new InputDataStorageChannelSample(_timeStep, channelSway));

            // These become the previous position for the next speed value.
            _oldX = X;
            _oldY = Y;
            _timeStep+=TimeStep;
        }
    }
}
