// Stand-in for the Crestron processor SDK (Crestron.RAD.*): the plain host side that loads an
// extension driver, with only the members the driver calls. Commit prints each property to the
// console, and the settings store lives in memory, in place of the processor's storage.
using System;
using System.Collections.Generic;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Interfaces.ExtensionDevice;
using Crestron.RAD.Common.Transports;

namespace Crestron.RAD.Common.Enums
{
    public enum DevicePropertyType
    {
        String
    }

    public enum OperationResultCode
    {
        Success
    }
}

namespace Crestron.RAD.Common.Interfaces
{
    public interface ICloudConnected
    {
    }

    public interface ISerial
    {
    }

    public interface IOperationResult
    {
        OperationResultCode Code { get; }
    }

    public class OperationResult : IOperationResult
    {
        public OperationResult(OperationResultCode code)
        {
            Code = code;
        }

        public OperationResultCode Code { get; private set; }
    }
}

namespace Crestron.RAD.Common.Attributes.Programming
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ProgrammableOperationAttribute : Attribute
    {
        public ProgrammableOperationAttribute(string name)
        {
        }
    }
}

namespace Crestron.RAD.Common.Interfaces.ExtensionDevice
{
    public class PropertyDefinition
    {
        public PropertyDefinition(string key, string label, DevicePropertyType type)
        {
            Label = label;
        }

        internal string Label { get; private set; }
    }

    public class PropertyValue<T>
    {
        public T Value { get; set; }
    }
}

namespace Crestron.RAD.Common.Transports
{
    public interface ISerialTransport
    {
    }

    public abstract class ATransportDriver : ISerialTransport
    {
        public abstract void SendMethod(string message, object[] parameters);
        public abstract void Start();
        public abstract void Stop();
    }
}

namespace Crestron.RAD.Common.BasicDriver
{
    public class ValidatedRxData
    {
    }

    public abstract class ABaseDriverProtocol
    {
        protected ABaseDriverProtocol(ISerialTransport transport, byte id)
        {
        }

        /// <summary>The host hands each installer setting to the protocol by its id.</summary>
        public virtual void SetUserAttribute(string attributeId, string attributeValue)
        {
        }

        public void Initialize(object driverData)
        {
        }

        protected abstract void ConnectionChangedEvent(bool connection);
        protected abstract void ChooseDeconstructMethod(ValidatedRxData validatedData);
    }
}

namespace Crestron.RAD.DeviceTypes.ExtensionDevice
{
    public abstract class AExtensionDevice : IDisposable
    {
        // One entry per property: how it reads as "label: value" when published.
        private readonly List<Func<string>> _properties = new List<Func<string>>();
        private readonly Dictionary<string, object> _settings = new Dictionary<string, object>();

        public bool Connected { get; protected set; }
        public ISerialTransport ConnectionTransport { get; protected set; }
        public ABaseDriverProtocol DeviceProtocol { get; protected set; }
        public byte Id { get; set; }
        public object DriverData { get; set; }

        protected PropertyValue<T> CreateProperty<T>(PropertyDefinition definition)
        {
            var property = new PropertyValue<T>();
            _properties.Add(() => definition.Label + ": " + property.Value);
            return property;
        }

        /// <summary>Publishes the properties to the host, which here prints them.</summary>
        protected void Commit()
        {
            foreach (Func<string> property in _properties)
                Console.WriteLine(property());
        }

        protected object GetSetting(string key)
        {
            lock (_settings)
            {
                object value;
                return _settings.TryGetValue(key, out value) ? value : null;
            }
        }

        protected void SaveSetting(string key, object value)
        {
            lock (_settings)
                _settings[key] = value;
        }

        /// <summary>The host runs a command from its user interface through this.</summary>
        public IOperationResult RunCommand(string command, string[] parameters)
        {
            return DoCommand(command, parameters);
        }

        public virtual void Connect()
        {
            Connected = true;
        }

        public virtual void Disconnect()
        {
            Connected = false;
        }

        public virtual void Dispose()
        {
        }

        protected abstract IOperationResult DoCommand(string command, string[] parameters);
        protected abstract IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value);
        protected abstract IOperationResult SetDriverPropertyValue<T>(string objectId, string propertyKey, T value);
    }
}
