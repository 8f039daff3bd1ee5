namespace MELSALIO.FXM.Interfaces.Interfaces
{
    /// <summary>
    /// The whole configuration of a DTM, kept by the DTM framework as one string.
    /// </summary>
    public interface IDtmManagerPersistenceAdapter
    {
        bool StorageOfDataRequired { get; set; }

        string Save();

        void Load(string serializedData);
    }
}
