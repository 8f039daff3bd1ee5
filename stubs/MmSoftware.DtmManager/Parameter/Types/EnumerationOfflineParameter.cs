// Stand-in for the dtmManager parameter framework: enumeration parameters and their entries.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MmSoftware.DtmManager.Globalization;

namespace MmSoftware.DtmManager.Parameter.Types
{
    public class EnumerationEntry
    {
        public EnumerationEntry(int value, ResourceToken caption)
        {
            Value = value;
            Caption = caption;
        }

        public int Value { get; }

        public ResourceToken Caption { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>
    /// Holds the value of one entry; a value that no entry has is not valid (property 9).
    /// </summary>
    public class EnumerationOfflineParameter : OfflineParameter
    {
        private IList<EnumerationEntry> _entries = new List<EnumerationEntry>();

        public EnumerationOfflineParameter(string id, int defaultValue = 0) : base(id, defaultValue)
        {
        }

        public IList<EnumerationEntry> Entries
        {
            get { return _entries; }
            set
            {
                _entries = value;
                OnValueChanged();
            }
        }

        public int Value
        {
            get { return (int)WorkingValue; }
        }

        public EnumerationEntry SelectedEntry
        {
            get { return _entries.FirstOrDefault(entry => entry.Value == Value); }
        }

        public void SetValue(int value)
        {
            WorkingValue = value;
        }

        protected override void OnValueChanged()
        {
            SetProperty(IsValueValidPropertyId, SelectedEntry != null);
        }

        protected override void Write(BinaryWriter writer, object value)
        {
            writer.Write((int)value);
        }

        protected override object Read(BinaryReader reader)
        {
            return reader.ReadInt32();
        }
    }

    /// <summary>
    /// An enumeration whose last entry carries the user's text, saved with the value.
    /// </summary>
    public class EditableEnumerationOfflineParameter : EnumerationOfflineParameter
    {
        public EditableEnumerationOfflineParameter(string id, int defaultValue = 0) : base(id, defaultValue)
        {
        }

        public string EditValue
        {
            get { return Entries.LastOrDefault()?.Caption?.ToString(); }
        }

        protected override void Write(BinaryWriter writer, object value)
        {
            base.Write(writer, value);
            writer.Write(EditValue ?? string.Empty);
        }

        protected override object Read(BinaryReader reader)
        {
            var value = base.Read(reader);
            var editValue = reader.ReadString();
            if (Entries.Count > 0)
            {
                Entries[Entries.Count - 1].Caption = new ResourceToken(editValue);
            }

            return value;
        }
    }
}
