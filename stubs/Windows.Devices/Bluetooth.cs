// Stand-in for the WinRT class Windows.Devices.Bluetooth.BluetoothLEDevice: it opens the
// stand-in's one HEG sensor (StandInHegSensor) by its id and lists its GATT services.
using System;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected,
        Connected
    }

    public class BluetoothLEDevice : IDisposable
    {
        private readonly StandInHegSensor _sensor;

        private BluetoothLEDevice(StandInHegSensor sensor)
        {
            _sensor = sensor;
        }

        /// <summary> The stand-in sensor stays in range, so its link is always up. </summary>
        public BluetoothConnectionStatus ConnectionStatus { get { return BluetoothConnectionStatus.Connected; } }

        public static string GetDeviceSelectorFromPairingState(bool pairingState)
        {
            return "System.Devices.Aep.ProtocolId:=\"BluetoothLE\" AND System.Devices.Aep.IsPaired:=" + (pairingState ? "True" : "False");
        }

        /// <summary> As in WinRT, an unknown id gives null. </summary>
        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            return Task.FromResult(deviceId == StandInHegSensor.Instance.Id ? new BluetoothLEDevice(StandInHegSensor.Instance) : null);
        }

        public Task<GattDeviceServicesResult> GetGattServicesAsync()
        {
            GattDeviceService[] services = new GattDeviceService[StandInHegSensor.Services.Length];
            for (int i = 0; i < services.Length; i++)
            {
                services[i] = new GattDeviceService(_sensor, StandInHegSensor.Services[i]);
            }
            return Task.FromResult(new GattDeviceServicesResult(GattCommunicationStatus.Success, services));
        }

        public void Dispose()
        {
        }
    }
}
