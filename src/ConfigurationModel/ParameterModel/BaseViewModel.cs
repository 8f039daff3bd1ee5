using System;
using System.Collections.Generic;
using MmSoftware.DtmManager.Globalization;
using MmSoftware.DtmManager.Parameter;
using MmSoftware.DtmManager.Parameter.Groups;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Rules;
using MmSoftware.DtmManager.Parameter.Types;
using MmSoftware.DtmManager.Utilities;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;
using MELSALIO.FXM.UtilityLib;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel
{
    /// <summary>
    /// Base class to be defined here which will be by all the model classes as inheritance
    /// </summary>
    public abstract class BaseViewModel : OfflineParameterModel, IPersistable
    {
        #region Private Members
        /// <summary>
        /// Only dirty parameters are checked against this property, so untouched parameters never
        /// make AllModifiedParametersValid false.
        /// </summary>
        private const ushort IsValueValidPropertyId = 9;
        protected IWorkingCopy WorkingCopy;
        protected ParameterProvider ParameterProvider;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Base ViewModel constructor. WorkingCopy object will be null after the constructor
        /// </summary>
        protected BaseViewModel()
        {
            // Nothing needs storing until a commit, and CommitChanges sets this to true.
            StorageOfDataRequired = false;
            ParameterProvider = ParameterProvider.Instance;
        }
        #endregion Constructor

        #region Properties

        public string Tag { get; set; }

        public virtual bool IsDirty
        {
            // WorkingCopy is assigned only in Initialize, so this and every other member that uses
            // it throws before Initialize has run.
            get { return WorkingCopy.IsDirty; }
        }

        /// <summary>
        /// Returns true if all modified parameters are valid
        /// </summary>
        public virtual bool AllModifiedParametersValid
        {
            get
            {
                // An empty parameter set gives true.
                foreach (var tmpParam in WorkingCopy.ParameterAccess.AllParameters)
                {
                    if (tmpParam.IsDirty && !tmpParam.TryGetValue<bool>(IsValueValidPropertyId, true))
                        return false;
                }

                return true;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Call this method to initialize a view model
        /// </summary>
        public virtual void Initialize()
        {
            // Defaults are applied before the working copy is created, so the copy starts from
            // default values. Subclasses here add all their parameters before calling
            // base.Initialize.
            ApplyDefaultValues();
            WorkingCopy = this.CreateWorkingCopy();
        }

        /// <summary>
        /// Call this method to apply the default parameter values.
        /// </summary>
        public void ApplyDefaultParameterValues()
        {
            ApplyDefaultValues();
        }

        /// <summary>
        /// Create a new parameter group and apply the label property
        /// </summary>
        public IParameterGroup CreateGroup(string groupId, ResourceToken groupLabel)
        {
            IParameterGroup group = GroupAccess.CreateGroup(groupId);

            // A null group is returned as is, without a label.
            if(group!= null)
                group.Label = groupLabel;

            return group;
        }

        /// <summary>
        /// Gets the group from group access
        /// </summary>
        /// <param name="groupId">id of the group to get from the group access</param>
        /// <returns>Null if no group is found</returns>
        public IParameterGroup GetGroup(string groupId)
        {
            return GroupAccess.GetGroup(groupId);
        }

        /// <summary>
        /// Gets the parameter with the given id from the model
        /// </summary>
        /// <param name="parameterId">Id of the parameter to get</param>
        /// <returns>null if no parameter found with the given id</returns>
        public IParameter GetParameter(string parameterId)
        {
            return ParameterAccess.GetParameter(parameterId);
        }

        /// <summary>
        /// Call this method to provide the reference to parameters
        /// </summary>
        public void AddParameterReferenceRule(string sourceParameterId, ushort sourcePropertyId, string targetParameterId, 
                                          ushort targetPropertyId, ReferenceAction action, object actionState)
        {
            AddReferenceRule(sourceParameterId, sourcePropertyId, targetParameterId, targetPropertyId, action, actionState);
        }

        /// <summary>
        /// Call this method to provide the reference to parameters
        /// </summary>
        public void AddParameterReferenceRule(string sourceParameterId, ushort sourcePropertyId, string targetParameterId, ushort targetPropertyId, 
                                              ReferenceAction action)
        {
            AddReferenceRule(sourceParameterId, sourcePropertyId, targetParameterId, targetPropertyId, action, null);
        }

        /// <summary>
        /// Call this method if parameter value has to be cross checked with many parameters
        /// </summary>
        public void AddParameterPostValidation(string sourceParameterId, ushort sourcePropertyId, string targetParameterId, PostValidateAction action, 
                                               object actionState)
        {
            AddPostValidation(sourceParameterId, sourcePropertyId, targetParameterId, action, actionState);
        }

        /// <summary>
        /// Call this method to commit the changes available in the working copy
        /// This method will call "WorkingCopy.CommitChanges()" and marks that data modification is required.
        /// </summary>
        public virtual void CommitChanges()
        {
            WorkingCopy.CommitChanges();
            // This flags the model so that its data is written on the next save.
            StorageOfDataRequired = true;
        }

        /// <summary>
        /// Call this method to commit the changes available in the working copy
        /// This method will call "WorkingCopy.CommitChanges()" and does not set StorageOfDataRequired
        /// </summary>
        public virtual void CommitChangesWithoutSettingDirtyFlag()
        {
            WorkingCopy.CommitChanges();
        }


        /// <summary>
        /// Call this method to undo the changes done
        /// </summary>
        public virtual void UndoChanges()
        {
            WorkingCopy.UndoChanges();
        }

        /// <summary>
        /// Makes the call to set the value to the working copy model
        /// </summary>
        public virtual void SetParameterValue(string parameterId, string value)
        {
            // The value goes to the working copy, so it stays pending until CommitChanges and is
            // discarded by UndoChanges.
            var lclParameter = WorkingCopy.ParameterAccess.GetParameter(parameterId);
            ParameterProvider.Instance.SetValue(ref lclParameter, value);
        }

        /// <summary>
        /// This method will get the values from Working copy model and return it
        /// </summary>
        public IWorkingCopy GetWorkingCopy()
        {
            return WorkingCopy;
        }

        /// <summary>
        /// Adds a switch parameter: entries 0 disabled and 1 enabled, default 0
        /// </summary>
        protected IParameter AddSwitchParameter(string parameterId, ResourceToken label)
        {
            var entries = new List<EnumerationEntry>
            {
                new EnumerationEntry(0, T("CONFIG_DISABLED")),
                new EnumerationEntry(1, T("CONFIG_ENABLED"))
            };
            // Entry 0, disabled, is the default value.
            AddEnumParameter(parameterId, label, entries, entries[0], T("UNIT_EMPTY"), true);
            return GetParameter(parameterId);
        }

        #endregion Methods

        #region IPersistable Methods and Properties

        /// <summary>
        /// This method will return true, if SCM needs storage of the model returned by the method GetModelToBePersisted
        /// </summary>
        public bool StorageOfDataRequired { get; set; }

        /// <summary>
        /// This method will be called by SCM, if persistence is needed
        /// </summary>
        public virtual void Save(PersistenceStream persistenceStream)
        {

        }

        /// <summary>
        /// This method will be called by SCM in the initialize phase to load the persisted model
        /// </summary>
        public virtual void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation)
        {

        }

        /// <summary>
        /// Writes one record per ISerializableParameter, in AllParameters order: the int32 byte
        /// length of the id, the id as UTF-16 bytes, the int32 byte length of the value, then the
        /// value bytes. Lengths use BitConverter byte order. A 5-character id with a 12-byte value
        /// gives 4 + 10 + 4 + 12 = 30 bytes.
        /// </summary>
        protected void SaveAllParameters(System.IO.Stream stream)
        {
            List<IParameter> tmpListParameters = new List<IParameter>();
            foreach (var itemParameter in ParameterAccess.AllParameters)
            {
                // Parameters that cannot serialize themselves are left out of the stream.
                if (itemParameter is ISerializableParameter)
                {
                    tmpListParameters.Add(itemParameter);
                }
            }

            foreach (IParameter itemParameter in tmpListParameters)
            {
                byte[] tmpArrayParamValue = ((ISerializableParameter) itemParameter).Serialize();
                // UTF-16 uses two bytes per character here, so the stored id length is a byte
                // count, not a character count.
                byte[] tmpArrayParamIdValue = System.Text.Encoding.Unicode.GetBytes(itemParameter.Id);

                byte[] tmpArrayParamIdLength = BitConverter.GetBytes(tmpArrayParamIdValue.Length);
                byte[] tmpArrayParamLength = BitConverter.GetBytes(tmpArrayParamValue.Length);
                stream.Write(tmpArrayParamIdLength, 0, tmpArrayParamIdLength.Length);
                stream.Write(tmpArrayParamIdValue, 0, tmpArrayParamIdValue.Length);
                stream.Write(tmpArrayParamLength, 0, tmpArrayParamLength.Length);
                stream.Write(tmpArrayParamValue, 0, tmpArrayParamValue.Length);
            }
        }

        /// <summary>
        /// Reads records written by SaveAllParameters until the stream runs out. A short read at
        /// any field ends loading silently, so a truncated last record is dropped.
        /// </summary>
        protected void LoadAllParameters(System.IO.Stream stream)
        {
            while (true)
            {
                byte[] tmpParamIdLength = new byte[sizeof(Int32)];
                int tmpBytesRead = stream.Read(tmpParamIdLength, 0, tmpParamIdLength.Length);
                if (tmpBytesRead < tmpParamIdLength.Length)
                    return;

                int tmpParamIdLengthInt = BitConverter.ToInt32(tmpParamIdLength, 0);
                // A negative length read from corrupt data makes this allocation throw.
                byte[] tmpArrayParamIdValue = new byte[tmpParamIdLengthInt];
                tmpBytesRead = stream.Read(tmpArrayParamIdValue, 0, tmpArrayParamIdValue.Length);
                if (tmpBytesRead < tmpArrayParamIdValue.Length)
                    return;

                string tmpParamIdString = System.Text.Encoding.Unicode.GetString(tmpArrayParamIdValue);

                byte[] tmpParamLength = new byte[sizeof(Int32)];
                tmpBytesRead = stream.Read(tmpParamLength, 0, tmpParamLength.Length);
                if (tmpBytesRead < tmpParamLength.Length)
                    return;

                int tmpParamLengthInt = BitConverter.ToInt32(tmpParamLength, 0);
                byte[] tmpArrayParamValue = new byte[tmpParamLengthInt];
                tmpBytesRead =  stream.Read(tmpArrayParamValue, 0, tmpParamLengthInt);
                if (tmpBytesRead < tmpArrayParamValue.Length)
                    return;

                // Records whose id is unknown or not serializable are skipped. Their bytes were
                // already consumed, so the next record still lines up.
                ISerializableParameter tmpParameter = ParameterAccess.GetParameter(tmpParamIdString) as ISerializableParameter;
                if (tmpParameter != null)
                {
                    tmpParameter.Deserialize(tmpArrayParamValue);
                }
            }
        }
        #endregion IPersistable Methods and Properties
    }
}
