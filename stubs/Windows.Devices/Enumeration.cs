// Stand-in for the WinRT device enumeration (Windows.Devices.Enumeration) the HEG tab uses to
// search for sensors: the watcher reports the stand-in's one unpaired Bluetooth LE sensor.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind
    {
        AssociationEndpoint
    }

    public class DeviceInformation
    {
        internal DeviceInformation(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }

        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            return new DeviceWatcher(aqsFilter);
        }
    }

    public class DeviceInformationUpdate
    {
        internal DeviceInformationUpdate(string id, DeviceInformationKind kind)
        {
            Id = id;
            Kind = kind;
        }

        public string Id { get; private set; }
        public DeviceInformationKind Kind { get; private set; }
    }

    public class DeviceWatcher
    {
        private readonly string _aqsFilter;

        internal DeviceWatcher(string aqsFilter)
        {
            _aqsFilter = aqsFilter;
        }

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        /// <summary>
        /// Reports, on a pool thread as WinRT does, the stand-in sensor once its advertisement is
        /// "heard" (after 100 ms) when the filter asks for unpaired Bluetooth LE devices, then
        /// the end of the first pass. Nothing is thrown to the caller.
        /// </summary>
        public void Start()
        {
            Task.Run(() =>
            {
                Thread.Sleep(100);
                if (_aqsFilter == BluetoothLEDevice.GetDeviceSelectorFromPairingState(StandInHegSensor.Instance.IsPaired))
                {
                    Added?.Invoke(this, new DeviceInformation(StandInHegSensor.Instance.Id, StandInHegSensor.Instance.Name));
                }
                EnumerationCompleted?.Invoke(this, null);
            });
        }
    }
}
