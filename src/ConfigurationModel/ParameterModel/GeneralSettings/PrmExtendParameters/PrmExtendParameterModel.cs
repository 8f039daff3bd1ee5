/*
 * Keeps three string parameters, AssemblyIoSignature, CcotfCounter and BaudRate. It persists them
 * as a header with the PrmExtendParameters id and version 1, followed by the length and bytes of
 * the serialized parameters. Load takes the header its caller has already read and restores the
 * block through LoadAllParameters.
 */
using System.IO;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.PrmExtendParameters
{
    public class PrmExtendParameterModel : BaseViewModel
    {
        private const byte PersistenceVersion = 1;

        public override void Save(PersistenceStream persistenceStream)
        {
            var persistenceMetaInformation = new PersistenceMetaInformation(MetaInformationId.PrmExtendParameters, PersistenceVersion);

            persistenceStream.WriteHeaderInformation(persistenceMetaInformation);

            // Serializing into memory first lets the byte count be written before the data itself.
            var stream = new MemoryStream();
            SaveAllParameters(stream);
            var parameterData = stream.ToArray();
            persistenceStream.WriteDataLength(parameterData.Length);
            persistenceStream.Write(parameterData, 0, parameterData.Length);
        }

        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation prmExtendParamMetaInformation)
        {
            var version = prmExtendParamMetaInformation.Version;
            // For any version other than 1 nothing is read, and the parameters keep their current
            // values.
            if (version != PersistenceVersion)
            {
                return;
            }

            int dataLength = persistenceStream.ReadDataLength();
            var data = new byte[dataLength];
            persistenceStream.Read(data, 0, data.Length);
            var stream = new MemoryStream(data);

            LoadAllParameters(stream);
        }

        public override void Initialize()
        {
            AddStringParameter(PrmParameterConstants.AssemblyIoSignature, T("CONFIG_ASSEMBLY_IO_SIGNATURE"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(PrmParameterConstants.CcotfCounter, T("CONFIG_CCOTF_COUNTER"), "", T("UNIT_EMPTY"), true);
            // The baud rate is held as a string with an empty default, like the other two.
            AddStringParameter(PrmParameterConstants.BaudRate, T("CONFIG_BAUD_RATE"), "", T("UNIT_EMPTY"), true);

            base.Initialize();
        }
    }
}
