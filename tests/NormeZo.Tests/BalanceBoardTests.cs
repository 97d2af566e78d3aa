/*
 * Tests the running program's balance board manager with no board attached. Most tests feed one
 * raw sample straight into the manager's data-received handler and check the NewData event it
 * raises; one test pushes raw bytes through the fixture's simulated board line instead. The
 * constructor saves the origin, moves it to the hardware middle value and switches both mirror
 * flags off, so a sample comes out as it went in unless a test changes these. Dispose restores
 * only the saved origin. The shared "Program" collection keeps these tests from running in
 * parallel with other tests that use the same main window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using NormeZo.MbpDevice;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The program's board manager without a board: samples enter at its data entry.
    /// </summary>
    [Collection("Program")]
    public class BalanceBoardTests : IDisposable
    {
        /// <summary>
        /// The main window's own manager, so any state a test leaves on it is seen by later tests
        /// in the collection.
        /// </summary>
        private readonly MbpDeviceManager _board = Program.MainWnd.BalanceBoard;
        private readonly PointF _origin;

        public BalanceBoardTests()
        {
            _origin = _board.Origin;
            _board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
            _board._mirrorX = false;
            _board._mirrorY = false;
        }

        public void Dispose()
        {
            _board.Origin = _origin;
        }

        /// <summary>
        /// Subscribes for this one call only and returns the NewData args, or null if none was
        /// raised; this relies on the manager raising the event before the handler call returns.
        /// </summary>
        private NewDataEventArgs feed(ushort x, ushort y)
        {
            NewDataEventArgs received = null;
            MbpDeviceManager.NewDataEventHandler handler = (sender, args) => received = args;
            _board.NewData += handler;
            _board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs(x, y));
            _board.NewData -= handler;
            return received;
        }

        [Fact]
        public void WithoutBoardTheManagerStartsAndReportsNoDevice()
        {
            // Mouse mode is switched off so presence depends on the board alone, and none is
            // attached.
            _board.UseMouseMode = false;

            Assert.False(_board.IsDevicePresent);
        }

        [Fact]
        public void SamplesAreShiftedSoTheOriginLandsInTheBoardCentre()
        {
            _board.Origin = new PointF(30000, 31000);

            // The sample is shifted by its offset from the origin plus the middle value. X: 30100
            // − 30000 + 32767.5 = 32867.5; Y: 30900 − 31000 + 32767.5 = 32667.5.
            Assert.Equal(new PointF(32867.5f, 32667.5f), feed(30100, 30900).Data);
        }

        [Fact]
        public void MirroringReflectsInsideTheHardwareBounds()
        {
            _board._mirrorX = true;

            // The origin sits at the middle value, so there is no shift. Mirrored X becomes 65535
            // − 1000 = 64535, and unmirrored Y stays 2000.
            Assert.Equal(new PointF(64535, 2000), feed(1000, 2000).Data);
        }

        [Fact]
        public void SamplesWithXOrYZeroAreDropped()
        {
            Assert.Null(feed(0, 30000));
            Assert.Null(feed(30000, 0));
        }

        [Fact]
        public void CalibrationAveragesItsSamplesIntoTheOrigin()
        {
            // After 600 samples calibration still runs; the 601st ends it. Alternating 30000 and
            // 30002 average to 30001 whether or not the last sample counts.
            ProgramFixture.Ui(_board.startCalibrate);
            for (int i = 0; i < 600; i++)
                feed((ushort)(i % 2 == 0 ? 30000 : 30002), 31000);
            Assert.True(_board.IsCalibrating);

            feed(30001, 31000);

            Assert.False(_board.IsCalibrating);
            Assert.True(_board.IsOriginCalibrated);
            Assert.Equal(30001, _board.Origin.X, 0.01);
            Assert.Equal(31000, _board.Origin.Y, 0.01);
        }

        [Fact]
        public void FramesMarkedWith0x11AreReadFromTheBoardsLineOnceItIsSynchronised()
        {
            // a frame: Y and X big-endian (each less 32767), then the marker pair of this firmware
            byte[] frame = { 0x03, 0x04, 0x01, 0x02, 0x11, 0x11 };
            // The frame is sent three times over, so whole frames still follow once the line has
            // synchronised.
            byte[] frames = frame.Concat(frame).Concat(frame).ToArray();
            var received = new List<PointF>();
            MbpDeviceManager.NewDataEventHandler handler = (sender, args) => { lock (received) received.Add(args.Data); };
            _board.NewData += handler;
            ProgramFixture.BoardArrives();
            try
            {
                ProgramFixture.BoardSends(frames); // the first bytes after connecting are dropped
                ProgramFixture.BoardSends(frames); // the line synchronises on a marker pair
                ProgramFixture.BoardSends(frames);
                // Frames arrive on another thread, so the list is locked and polled for up to 5 s.
                for (var watch = Stopwatch.StartNew(); watch.Elapsed < TimeSpan.FromSeconds(5); Thread.Sleep(20))
                    lock (received) if (received.Count > 0) break;
            }
            finally
            {
                _board.NewData -= handler;
                ProgramFixture.BoardLeaves();
            }

            // Worked example: X = 0x0102 + 32767 = 33025 and Y = 0x0304 + 32767 = 33539. Origin
            // and mirroring add nothing here; Contains allows for several decoded frames.
            lock (received) Assert.Contains(new PointF(0x0102 + 32767, 0x0304 + 32767), received);
        }

        [Fact]
        public void DeNormalizePointInvertsNormalizePoint()
        {
            var bounds = new Rectangle(0, 0, MbpDeviceManager.MbpDeviceMaxValue, MbpDeviceManager.MbpDeviceMaxValue);
            var point = new PointF(12345, 54321);

            PointF back = _board.DeNormalizePoint(_board.normalizePoint(point, 2.5f, bounds, 1.2f), 2.5f, bounds, 1.2f);

            // The round trip must come back within 0.05 on each axis.
            Assert.Equal(point.X, back.X, 0.05);
            Assert.Equal(point.Y, back.Y, 0.05);
        }
    }
}
