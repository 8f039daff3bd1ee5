using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.Interfaces.Interfaces
{
    /// <summary>
    /// A part of the configuration that saves itself into and loads itself from a persistence stream.
    /// </summary>
    public interface IPersistable
    {
        bool StorageOfDataRequired { get; set; }

        void Save(PersistenceStream persistenceStream);

        void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation);
    }
}
