/*
 * Holds a record's id and format version; the id can be changed after construction, while the
 * version is fixed by the constructor.
 */
namespace MELSALIO.FXM.Interfaces.DataTypes
{
    /// <summary>
    /// Header of a persisted record
    /// </summary>
    public class PersistenceMetaInformation
    {
        public PersistenceMetaInformation(MetaInformationId metaInformationId, byte version)
        {
            MetaInformationId = metaInformationId;
            Version = version;
        }

        public MetaInformationId MetaInformationId { get; set; }

        public byte Version { get; private set; }
    }
}
