using System;
using System.Xml.Serialization;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.VariableEditor.DataModel
{
    /// <summary>
    /// One I/O variable of a page
    /// </summary>
    [XmlInclude(typeof(BitVariableInfo))]
    public class VariableInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public VarTypes Type { get; set; }

        public uint Offset { get; set; }

        public int ArrayCount { get; set; }

        /// <summary>
        /// A copy of its own, so that pages do not share variables
        /// </summary>
        public VariableInfo Copy()
        {
            // The copy keeps the runtime type, so a BitVariableInfo copy keeps its Position. All
            // properties are strings, enum values or numbers, so the copy shares nothing mutable.
            return (VariableInfo)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as VariableInfo;
            // The type check keeps a VariableInfo from ever equalling a BitVariableInfo.
            return other != null && other.GetType() == GetType() && Id == other.Id && Name == other.Name &&
                   Comment == other.Comment && Type == other.Type && Offset == other.Offset && ArrayCount == other.ArrayCount;
        }

        public override int GetHashCode()
        {
            // Only Id and Offset are hashed. Both are part of Equals, so equal objects hash
            // equally.
            return HashCode.Combine(Id, Offset);
        }
    }

    /// <summary>
    /// A variable of one bit at a position of its byte
    /// </summary>
    public class BitVariableInfo : VariableInfo
    {
        public uint Position { get; set; }

        public override bool Equals(object obj)
        {
            // The cast cannot fail, because base.Equals has already required the same runtime
            // type.
            return base.Equals(obj) && Position == ((BitVariableInfo)obj).Position;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(base.GetHashCode(), Position);
        }
    }
}
