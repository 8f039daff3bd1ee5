// Stand-in for the dtmManager parameter framework: a parameter whose committed value can be stored.
namespace MmSoftware.DtmManager.Parameter
{
    public interface ISerializableParameter
    {
        byte[] Serialize();

        void Deserialize(byte[] data);
    }
}
