/*
 * Keeps two lists of pages: working pages, which Initialize and AddVariables change, and applied
 * pages, which Apply copies from them and Cancel copies back. Copy builds new pages with copied
 * variables, so edits to one list do not reach the other. Save persists only the applied pages, as
 * a header followed by one serialized string; Load restores both lists from a record of the same
 * version.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.UtilityLib;
using MELSALIO.FXM.VariableEditor.DataModel;

namespace MELSALIO.FXM.VariableEditor
{
    /// <summary>
    /// Manages the I/O variable pages of one device: edits change the working pages, Apply keeps them.
    /// </summary>
    public class VariableEditorController
    {
        private const byte PersistenceVersion = 1;

        /// <summary>
        /// Initialize sets only this list; until Apply or Load runs, the applied pages stay empty,
        /// so Cancel would clear these.
        /// </summary>
        private List<VariablePageInfo> _workingPages = new List<VariablePageInfo>();
        private List<VariablePageInfo> _appliedPages = new List<VariablePageInfo>();

        public string Id { get; set; }

        public void Initialize(List<VariablePageInfo> variablePageInfos)
        {
            _workingPages = Copy(variablePageInfos);
        }

        /// <summary>
        /// Appends the variables to the page of the same type, or adds the page.
        /// </summary>
        public void AddVariables(VariablePageInfo variablePageInfo)
        {
            // This is the live working page, so the append below edits it in place.
            var page = GetVariablesInfo(variablePageInfo.PageType);
            if (page == null)
            {
                _workingPages.AddRange(Copy(new[] { variablePageInfo }));
                return;
            }

            // Null lists count as empty; the appended variables are the caller's own objects, not
            // copies.
            page.Variables = (page.Variables ?? new List<VariableInfo>()).Concat(variablePageInfo.Variables ?? new List<VariableInfo>()).ToList();
        }

        /// <summary>
        /// The page of the given type, or null
        /// </summary>
        public VariablePageInfo GetVariablesInfo(VariablePageType pageType)
        {
            return _workingPages.FirstOrDefault(page => page.PageType == pageType);
        }

        public void Apply()
        {
            _appliedPages = Copy(_workingPages);
        }

        public void Cancel()
        {
            _workingPages = Copy(_appliedPages);
        }

        public void Save(PersistenceStream persistenceStream)
        {
            persistenceStream.WriteHeaderInformation(new PersistenceMetaInformation(MetaInformationId.VariableEditor, PersistenceVersion));

            var writer = new BinaryWriter(persistenceStream);
            // The string gets a length prefix that ReadString in Load reads back.
            writer.Write(FxmXmlSerializer.Serialize(_appliedPages));
        }

        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation)
        {
            // Another version leaves both lists unchanged and reads nothing from the stream.
            if (metaInformation.Version != PersistenceVersion)
            {
                return;
            }

            var reader = new BinaryReader(persistenceStream);
            _appliedPages = (List<VariablePageInfo>)FxmXmlSerializer.Deserialize(typeof(List<VariablePageInfo>), reader.ReadString());
            _workingPages = Copy(_appliedPages);
        }

        private static List<VariablePageInfo> Copy(IEnumerable<VariablePageInfo> pages)
        {
            // A page whose variable list is null keeps a null list in the copy.
            return pages.Select(page => new VariablePageInfo
            {
                PageType = page.PageType,
                TotalSize = page.TotalSize,
                Variables = page.Variables?.Select(variable => variable.Copy()).ToList()
            }).ToList();
        }
    }
}
