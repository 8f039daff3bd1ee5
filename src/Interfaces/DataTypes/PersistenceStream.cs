using System;
using System.IO;

namespace MELSALIO.FXM.Interfaces.DataTypes
{
    /// <summary>
    /// Stream of persisted records, each starting with a header of id and version.
    /// </summary>
    public class PersistenceStream : MemoryStream
    {
        public PersistenceStream()
        {
        }

        public PersistenceStream(byte[] buffer) : base(buffer)
        {
        }

        public void WriteHeaderInformation(PersistenceMetaInformation metaInformation)
        {
            WriteByte((byte)metaInformation.MetaInformationId);
            WriteByte(metaInformation.Version);
        }

        /// <summary>
        /// Reads a header; a byte missing at the end of the stream reads as 0 (EndTag, version 0).
        /// </summary>
        public PersistenceMetaInformation ReadPersistenceHeader()
        {
            var id = ReadByte();
            var version = ReadByte();
            return new PersistenceMetaInformation((MetaInformationId)Math.Max(id, 0), (byte)Math.Max(version, 0));
        }

        public void WriteDataLength(int length)
        {
            Write(BitConverter.GetBytes(length), 0, sizeof(int));
        }

        public int ReadDataLength()
        {
            var data = new byte[sizeof(int)];
            Read(data, 0, data.Length);
            return BitConverter.ToInt32(data, 0);
        }
    }
}
