// Stand-in for the WinRT GATT client types (Windows.Devices.Bluetooth.GenericAttributeProfile)
// the HEG sensor code calls: services and characteristics of the stand-in sensor, reads,
// writes, and notifications switched on through the client configuration descriptor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    /// <summary>
    /// WinRT also has Unreachable and AccessDenied, and its ProtocolError is 2, not 1 as here.
    /// </summary>
    public enum GattCommunicationStatus
    {
        Success,
        ProtocolError
    }

    [Flags]
    public enum GattCharacteristicProperties
    {
        None = 0,
        Read = 0x02,
        Write = 0x08,
        Notify = 0x10
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None,
        Notify
    }

    public class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
        {
            Status = status;
            Services = services;
        }

        public GattCommunicationStatus Status { get; private set; }
        public IReadOnlyList<GattDeviceService> Services { get; private set; }
    }

    public class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(GattCommunicationStatus status, IReadOnlyList<GattCharacteristic> characteristics)
        {
            Status = status;
            Characteristics = characteristics;
        }

        public GattCommunicationStatus Status { get; private set; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; private set; }
    }

    public class GattReadResult
    {
        internal GattReadResult(GattCommunicationStatus status, IBuffer value)
        {
            Status = status;
            Value = value;
        }

        public GattCommunicationStatus Status { get; private set; }
        public IBuffer Value { get; private set; }
    }

    public class GattValueChangedEventArgs
    {
        internal GattValueChangedEventArgs(IBuffer characteristicValue)
        {
            CharacteristicValue = characteristicValue;
        }

        public IBuffer CharacteristicValue { get; private set; }
    }

    public class GattSession : IDisposable
    {
        internal GattSession() { }

        public void Dispose()
        {
        }
    }

    public class GattDeviceService : IDisposable
    {
        private readonly StandInHegSensor _sensor;
        private readonly StandInHegSensor.ServiceInfo _info;

        internal GattDeviceService(StandInHegSensor sensor, StandInHegSensor.ServiceInfo info)
        {
            _sensor = sensor;
            _info = info;
            Session = new GattSession();
        }

        public Guid Uuid { get { return _info.Uuid; } }
        public GattSession Session { get; private set; }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync()
        {
            GattCharacteristic[] characteristics = _info.Characteristics.Select(c => new GattCharacteristic(_sensor, c.Key, c.Value)).ToArray();
            return Task.FromResult(new GattCharacteristicsResult(GattCommunicationStatus.Success, characteristics));
        }

        /// <summary>
        /// Disposing does nothing in this stub; in WinRT it closes the service.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class GattCharacteristic
    {
        private readonly StandInHegSensor _sensor;

        internal GattCharacteristic(StandInHegSensor sensor, Guid uuid, GattCharacteristicProperties properties)
        {
            _sensor = sensor;
            Uuid = uuid;
            CharacteristicProperties = properties;
        }

        public Guid Uuid { get; private set; }
        public GattCharacteristicProperties CharacteristicProperties { get; private set; }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        public Task<GattReadResult> ReadValueAsync()
        {
            if (!CharacteristicProperties.HasFlag(GattCharacteristicProperties.Read))
                return Task.FromResult(new GattReadResult(GattCommunicationStatus.ProtocolError, null));
            return Task.FromResult(new GattReadResult(GattCommunicationStatus.Success, new ByteBuffer(_sensor.read(Uuid))));
        }

        public Task<GattCommunicationStatus> WriteValueAsync(IBuffer value)
        {
            if (!CharacteristicProperties.HasFlag(GattCharacteristicProperties.Write))
                return Task.FromResult(GattCommunicationStatus.ProtocolError);
            // WinRT accepts any IBuffer here. This stub casts to its own ByteBuffer, so only
            // buffers from this stub's DataWriter can be written.
            _sensor.write(Uuid, ((ByteBuffer)value).Bytes);
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            if (!CharacteristicProperties.HasFlag(GattCharacteristicProperties.Notify))
                return Task.FromResult(GattCommunicationStatus.ProtocolError);
            _sensor.setNotify(this, clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify);
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        internal void notify(byte[] value)
        {
            ValueChanged?.Invoke(this, new GattValueChangedEventArgs(new ByteBuffer(value)));
        }
    }
}
