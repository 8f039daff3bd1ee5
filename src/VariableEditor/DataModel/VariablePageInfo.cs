using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSALIO.FXM.VariableEditor.DataModel
{
    /// <summary>
    /// One page of I/O variables of a device
    /// </summary>
    public class VariablePageInfo
    {
        public VariablePageType PageType { get; set; }

        public uint TotalSize { get; set; }

        public List<VariableInfo> Variables { get; set; }

        /// <summary>
        /// Pages are equal in type, size and variables; no variables and an empty list are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VariablePageInfo;
            return other != null && PageType == other.PageType && TotalSize == other.TotalSize &&
                   (Variables ?? new List<VariableInfo>()).SequenceEqual(other.Variables ?? new List<VariableInfo>());
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(PageType, TotalSize);
        }
    }
}
