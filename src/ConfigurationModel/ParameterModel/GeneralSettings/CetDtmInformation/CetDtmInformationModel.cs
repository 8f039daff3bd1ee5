using System.IO;
using MELSALIO.FXM.ConfigurationModel.Common;
using MmSoftware.DtmManager.Globalization;
using MELSALIO.FXM.Interfaces;
using MELSALIO.FXM.Interfaces.DataTypes;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Types;
using MELSALIO.FXM.UtilityLib;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.CetDtmInformation
{
    /// <summary>
    /// Model for CET/DTM Information.
    /// </summary>
    public class CetDtmInformationModel : BaseViewModel
    {
        /// <summary>
        /// Persistence version
        /// </summary>
        private const byte PersistenceVersion = 1;

        /// <summary>
        /// Save CET/DTM information settings
        /// </summary>
        /// <param name="persistenceStream">Stream for persistence</param>
        public override void Save(PersistenceStream persistenceStream)
        {
            // Layout is header, int length, then the parameter bytes. Load reads the same three
            // parts.
            var metaInformation = new PersistenceMetaInformation(MetaInformationId.CetDtmInformation, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(metaInformation);

            // Parameters are written to a separate buffer first, so their byte count is known and
            // can be written ahead of them.
            var ctdInformationMemoryStream = new MemoryStream();
            SaveAllParameters(ctdInformationMemoryStream);
            var ctdInformationData = ctdInformationMemoryStream.ToArray();

            persistenceStream.WriteDataLength(ctdInformationData.Length);
            persistenceStream.Write(ctdInformationData, 0, ctdInformationData.Length);
        }

        /// <summary>
        /// Load CET/DTM information settings
        /// </summary>
        /// <param name="persistenceStream">Stream for persistence</param>
        /// <param name="securityMetaInformation">Metainformation</param>
        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation securityMetaInformation)
        {
            var version = securityMetaInformation.Version;

            // Other versions read nothing, so the parameters keep their initialized values.
            if (version != PersistenceVersion)
            {
                return;
            }

            // The length prefix bounds the read to exactly this model's parameter block.
            var ctdInformationDataLength = persistenceStream.ReadDataLength();
            var ctdInformationData = new byte[ctdInformationDataLength];
            persistenceStream.Read(ctdInformationData, 0, ctdInformationData.Length);
            var ctdInformationMemoryStream = new MemoryStream(ctdInformationData);

            LoadAllParameters(ctdInformationMemoryStream);
        }

        public override void Initialize()
        {
            // Four string parameters keyed by the Constants values, each starting with an empty
            // default. They are added before base.Initialize runs.
            AddStringParameter(Constants.DtmTag, T("CONFIG_DTM_TAG"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.DtmSystemTag, T("CONFIG_DTM_SYSTEM_TAG"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.DtmDescriptor, T("CONFIG_DTM_DESCRIPTOR"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.DtmProtocol, T("CONFIG_DTM_PROTOCOL"), "", T("UNIT_EMPTY"), true);

            base.Initialize();
        }
    }
}
