using System.Linq;
using System.Threading;
using NormeZo.HEG;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The HEG path from the Bluetooth LE stand-in's notifications through the program's own
    /// HegSensorManager/HegSensor to the ratio values.
    /// </summary>
    public class HegStandInTests
    {
        [Fact]
        public void SearchConnectAndMeasureGivesRatioSamplesAt64Hz()
        {
            HegSensorManager manager = new HegSensorManager();
            manager.searchForSensors();
            string name = manager.getUsableSensorsNames().Single();
            Assert.StartsWith("HEG", name);
            Assert.True(manager.Connecting(name).Result);

            HegSensor sensor = manager.getActiveSensor();
            Assert.Equal(HegSensor.SensorType.HegNeuro, sensor.Type);
            Assert.True(manager.getBatteryValueManager(name).Result > 0);

            sensor.prepareMeasurement(5);
            sensor.startMeasurement();
            Thread.Sleep(1000);
            var samples = sensor.getReceivedPointsBuffer();
            sensor.trystopMeasurement();

            Assert.InRange(samples.Count, 40, 80);
            foreach (HegSample sample in samples)
            {
                Assert.Equal(sample._redValue / sample._infraRedValue * 200.0f, sample._ratio, 3);
                Assert.InRange(sample._ratio, 195.0f, 205.0f);
            }
        }
    }
}
