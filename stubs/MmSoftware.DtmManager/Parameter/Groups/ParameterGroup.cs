// Stand-in for the dtmManager parameter framework: parameter groups and their working copies.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MmSoftware.DtmManager.Globalization;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Types;

namespace MmSoftware.DtmManager.Parameter.Groups
{
    public interface IParameterGroup
    {
        string Id { get; }

        ResourceToken Label { get; set; }

        ParameterCollection ParameterAccess { get; }

        GroupCollection GroupAccess { get; }

        IParameterGroupWorkingCopy CreateWorkingCopy();

        void AddParameter(IParameter parameter, bool replaceExisting);
    }

    public interface IParameterGroupWorkingCopy : IParameterGroup
    {
        bool IsDirty { get; }

        void CommitChanges();

        void UndoChanges();

        void Save(Stream stream);

        void Load(Stream stream);
    }

    public class GroupCollection
    {
        private readonly List<IParameterGroup> _groups = new List<IParameterGroup>();
        private readonly ParameterCollection _model;

        internal GroupCollection(ParameterCollection model)
        {
            _model = model;
        }

        public IParameterGroup GetGroup(string groupId)
        {
            return _groups.FirstOrDefault(group => group.Id == groupId);
        }

        public IParameterGroup CreateGroup(string groupId)
        {
            var group = new ParameterGroup(groupId, _model);
            _groups.Add(group);
            return group;
        }

        public IEnumerable<IParameterGroup> GetRootGroups()
        {
            return _groups.ToList();
        }
    }

    /// <summary>
    /// A group is its own working copy: it keeps the members of its last commit, so that an undo
    /// drops the parameters added since and brings back those removed.
    /// </summary>
    internal class ParameterGroup : IParameterGroupWorkingCopy
    {
        private List<OfflineParameter> _committedMembers = new List<OfflineParameter>();

        internal ParameterGroup(string id, ParameterCollection model)
        {
            Id = id;
            ParameterAccess = new ParameterCollection(model);
            GroupAccess = new GroupCollection(model);
        }

        public string Id { get; }

        public ResourceToken Label { get; set; }

        public ParameterCollection ParameterAccess { get; }

        public GroupCollection GroupAccess { get; }

        public bool IsDirty
        {
            get { return ParameterAccess.AllParameters.Any(parameter => parameter.IsDirty) || !ParameterAccess.Members.SequenceEqual(_committedMembers); }
        }

        public IParameterGroupWorkingCopy CreateWorkingCopy()
        {
            _committedMembers = ParameterAccess.Members;
            return this;
        }

        public void AddParameter(IParameter parameter, bool replaceExisting)
        {
            ParameterAccess.Add((OfflineParameter)parameter, replaceExisting);
        }

        public void CommitChanges()
        {
            _committedMembers = ParameterAccess.Members;
            _committedMembers.ForEach(parameter => parameter.CommitChanges());
        }

        public void UndoChanges()
        {
            ParameterAccess.Restore(_committedMembers);
            _committedMembers.ForEach(parameter => parameter.UndoChanges());
        }

        /// <summary>
        /// Writes one record per member: Int32 id length, UTF-16 id, Int32 data length, data.
        /// </summary>
        public void Save(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            foreach (var parameter in ParameterAccess.Members)
            {
                var id = Encoding.Unicode.GetBytes(parameter.Id);
                var data = parameter.Serialize();
                writer.Write(id.Length);
                writer.Write(id);
                writer.Write(data.Length);
                writer.Write(data);
            }
        }

        /// <summary>
        /// Reads the records of Save into the members of the same id.
        /// </summary>
        public void Load(Stream stream)
        {
            var reader = new BinaryReader(stream);
            while (stream.Length - stream.Position >= sizeof(int))
            {
                var id = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadInt32()));
                var data = reader.ReadBytes(reader.ReadInt32());
                (ParameterAccess.GetParameter(id) as ISerializableParameter)?.Deserialize(data);
            }
        }
    }
}
