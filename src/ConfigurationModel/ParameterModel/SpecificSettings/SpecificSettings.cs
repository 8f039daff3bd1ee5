/*
 * Persistable settings contract that keeps a configuration held as a string together with a baud
 * rate.
 */
using MELSALIO.FXM.Interfaces.Interfaces;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.SpecificSettings
{
    public interface IHeadBusAndSlavesConfiguration : IPersistable
    {
        string BinaryConfiguration { get; set; }
        ushort BaudRate { get; set; }
    }
}
