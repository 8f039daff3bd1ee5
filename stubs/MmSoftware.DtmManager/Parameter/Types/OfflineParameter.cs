// Stand-in for the dtmManager parameter framework: parameters with a committed and a working value.
using System;
using System.Collections.Generic;
using System.IO;

namespace MmSoftware.DtmManager.Parameter.Types
{
    public interface IParameter
    {
        string Id { get; }

        bool IsDirty { get; }

        T TryGetValue<T>(ushort propertyId, T defaultValue);
    }

    /// <summary>
    /// Base of every parameter: edits change the working value, commit and undo copy one value onto the other.
    /// </summary>
    public abstract class OfflineParameter : IParameter, ISerializableParameter
    {
        public const ushort ValuePropertyId = 1;
        public const ushort IsValueValidPropertyId = 9;

        private readonly Dictionary<ushort, object> _properties = new Dictionary<ushort, object>();
        private readonly object _defaultValue;
        private object _workingValue;
        private object _committedValue;

        protected OfflineParameter(string id, object defaultValue)
        {
            Id = id;
            _defaultValue = _workingValue = _committedValue = defaultValue;
        }

        public string Id { get; }

        public bool IsDirty
        {
            get { return !Equals(_workingValue, _committedValue); }
        }

        /// <summary>
        /// Told the parameter and the id of each property that changes (the model's rules).
        /// </summary>
        internal Action<OfflineParameter, ushort> PropertyChanged { get; set; }

        protected object WorkingValue
        {
            get { return _workingValue; }
            set
            {
                _workingValue = value;
                OnValueChanged();
                PropertyChanged?.Invoke(this, ValuePropertyId);
            }
        }

        public T TryGetValue<T>(ushort propertyId, T defaultValue)
        {
            var value = propertyId == ValuePropertyId ? _workingValue : _properties.GetValueOrDefault(propertyId);
            return value is T typedValue ? typedValue : defaultValue;
        }

        internal void SetProperty(ushort propertyId, object value)
        {
            if (propertyId == ValuePropertyId)
            {
                WorkingValue = value;
                return;
            }

            _properties[propertyId] = value;
            PropertyChanged?.Invoke(this, propertyId);
        }

        public void CommitChanges()
        {
            _committedValue = _workingValue;
        }

        public void UndoChanges()
        {
            WorkingValue = _committedValue;
        }

        internal void ApplyDefaultValue()
        {
            WorkingValue = _defaultValue;
        }

        /// <summary>
        /// The committed value
        /// </summary>
        public byte[] Serialize()
        {
            var stream = new MemoryStream();
            Write(new BinaryWriter(stream), _committedValue);
            return stream.ToArray();
        }

        /// <summary>
        /// Sets the committed and the working value
        /// </summary>
        public void Deserialize(byte[] data)
        {
            _committedValue = Read(new BinaryReader(new MemoryStream(data)));
            WorkingValue = _committedValue;
        }

        protected virtual void OnValueChanged()
        {
        }

        protected abstract void Write(BinaryWriter writer, object value);

        protected abstract object Read(BinaryReader reader);
    }

    public class StringOfflineParameter : OfflineParameter
    {
        public StringOfflineParameter(string id, string defaultValue = "") : base(id, defaultValue)
        {
        }

        public string Value
        {
            get { return (string)WorkingValue; }
        }

        public void SetValue(string value)
        {
            WorkingValue = value;
        }

        protected override void Write(BinaryWriter writer, object value)
        {
            writer.Write((string)value);
        }

        protected override object Read(BinaryReader reader)
        {
            return reader.ReadString();
        }
    }
}
