/*
 * Keeps the ordered list of slave device models and keeps it in step with imported DeviceIoInfo
 * data. UpdateTopology and RemoveSlaves change the list by DeviceInfo.Id and then call Apply,
 * which applies every slave and raises StorageOfDataRequired. IsDifferentFromCurrentTopology runs
 * the same id matching without changing anything, so a caller can test an import before updating.
 * Save and Load write and read the list in one fixed binary order: header, slave count, each
 * slave, then LastCreatedAssemblies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.VariableEditor.DataModel;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel
{
    public class TopologyManager : ITopology
    {
        /// <summary>
        /// Written into the header by Save and matched by Load; a stream with any other version
        /// number is not read at all.
        /// </summary>
        private const Byte PersistanceVersion = 001;
        /// <summary>
        /// List order is the order slaves are saved and reloaded in; it only changes through
        /// appends, removals and the optional Sort.
        /// </summary>
        private readonly List<SlaveDeviceModel> _slaveDevices = new List<SlaveDeviceModel>();

        public TopologyManager()
        {
            // Starts empty rather than null because Save writes it with BinaryWriter.Write, which
            // throws on a null string.
            LastCreatedAssemblies = string.Empty;
        }

        /// <summary>
        /// Hands out the live list itself, so callers see later additions and removals.
        /// </summary>
        IEnumerable<SlaveDeviceModel> ITopology.SlaveDevices
        {
            get { return _slaveDevices; }
        }

        public string LastCreatedAssemblies { get; set; }

        #region IDevices implementation

        public void RemoveSlaves(IEnumerable<string> slaveIds)
        {
            // An input that is already a list is reused; anything else is copied once so the
            // Contains calls below do not enumerate it again.
            IList<string> deviceIdsInImport = (slaveIds as IList<string>) ?? slaveIds.ToList();
            // An empty id set returns before Apply, so StorageOfDataRequired is left as it was.
            if (deviceIdsInImport == null || deviceIdsInImport.Count == 0)
            {
                return;
            }

            // Matches are collected first and removed afterwards, because removing from a List
            // while enumerating it throws. Ids with no matching slave are ignored.
            List<SlaveDeviceModel> slaveDevicesToBeDeleted = _slaveDevices.Where(slaveDevice =>
                                                                                 deviceIdsInImport.Contains(slaveDevice.DeviceInfo.Id)).
                                                                          ToList();

            foreach (SlaveDeviceModel slaveDevice in slaveDevicesToBeDeleted)
            {
                _slaveDevices.Remove(slaveDevice);
            }

            // Runs whenever a non-empty id set was given, even if no slave matched.
            Apply();
        }

        public void Apply()
        {
            foreach (SlaveDeviceModel slaveDevice in _slaveDevices)
            {
                slaveDevice.Apply();
            }

            // Only Apply sets this flag; Cancel leaves it untouched.
            StorageOfDataRequired = true;
        }

        /// <summary>
        /// Passes Cancel to every slave without changing which slaves are in the list.
        /// </summary>
        public void Cancel()
        {
            foreach (SlaveDeviceModel slaveDevice in _slaveDevices)
            {
                slaveDevice.Cancel();
            }
        }

        /// <summary>
        /// Example: slaves A and B, import B and C: B is reloaded in place, C is created and
        /// appended, A is removed, leaving B, C (reordered only if needSorting). A null import
        /// counts as empty and removes every slave.
        /// </summary>
        public void UpdateTopology(IEnumerable<DeviceIoInfo> deviceIoInfos, bool needSorting)
        {
            if (deviceIoInfos == null)
            {
                deviceIoInfos = new List<DeviceIoInfo>();
            }

            var deviceIdsInImport = new List<string>();

            // The inner loop stops at the first slave with the same DeviceInfo.Id, so only that
            // one is reloaded.
            foreach (var deviceInfoFromAssembly in deviceIoInfos)
            {
                var foundInExistingDevice = false;
                foreach (var slaveDeviceModel in _slaveDevices)
                {
                    if (slaveDeviceModel.DeviceInfo.Id == deviceInfoFromAssembly.DeviceInfo.Id)
                    {
                        slaveDeviceModel.DeviceInfo.Load(deviceInfoFromAssembly.DeviceInfo);
                        slaveDeviceModel.VariableEditorController.Initialize(deviceInfoFromAssembly.VariablePageInfos);
                        foundInExistingDevice = true;
                        deviceIdsInImport.Add(deviceInfoFromAssembly.DeviceInfo.Id);
                        break;
                    }
                }
                if (!foundInExistingDevice)
                {
                    // The constructor gets a fresh GUID string; matching against later imports
                    // uses DeviceInfo.Id, not this value.
                    var newDevice = new CanSlaveDeviceModel(Guid.NewGuid().ToString());
                    // Initialize comes before DeviceInfo and the controller are used, the same
                    // order the persistence path uses.
                    newDevice.Initialize();
                    newDevice.DeviceInfo.Load(deviceInfoFromAssembly.DeviceInfo);
                    deviceIdsInImport.Add(deviceInfoFromAssembly.DeviceInfo.Id);
                    newDevice.VariableEditorController.Initialize(deviceInfoFromAssembly.VariablePageInfos);
                    _slaveDevices.Add(newDevice);
                }
            }

            // Any slave whose id did not appear in this import is dropped, including ones that
            // existed before the call.
            var slaveDevicesToBeDeleted = _slaveDevices.Where(slaveDevice =>
                                                              !deviceIdsInImport.Contains(slaveDevice.DeviceInfo.Id)).
                                                       ToList();


            foreach (var slaveDeviceModel in slaveDevicesToBeDeleted)
            {
                _slaveDevices.Remove(slaveDeviceModel);
            }

            if (needSorting)
            {
                // Sort uses the default ordering of SlaveDeviceModel.
                _slaveDevices.Sort();
            }

            Apply();
        }

        /// <summary>
        /// The checks short-circuit from cheapest to costliest, so a count mismatch returns at once
        /// without comparing any contents. A null argument becomes an empty list, so the result is
        /// true exactly when slaves exist.
        /// </summary>
        public bool IsDifferentFromCurrentTopology(IList<DeviceIoInfo> deviceIoInfos)
        {
            if (deviceIoInfos == null)
            {
                deviceIoInfos = new List<DeviceIoInfo>();
            }

            return IsDeviceNumberDifferent(deviceIoInfos) || HasDifferentDeviceId(deviceIoInfos) ||
                   HasDifferentDeviceInfo(deviceIoInfos) || HasDifferentVariableInfo(deviceIoInfos);
        }

        private bool IsDeviceNumberDifferent(IEnumerable<DeviceIoInfo> deviceIoInfos)
        {
            return (deviceIoInfos.Count() != _slaveDevices.Count);
        }

        /// <summary>
        /// Both directions are checked because equal counts can hide different sets. Example:
        /// import A, A against slaves A, B passes the count check and the first test, but B missing
        /// from the import returns true. The id queries are lazy and re-run for every item tested.
        /// </summary>
        private bool HasDifferentDeviceId(IList<DeviceIoInfo> deviceIoInfos)
        {
            var slaveDeviceIds = from slaveDevice in _slaveDevices
                                 select slaveDevice.DeviceInfo.Id;
            if (deviceIoInfos.Any(deviceIoInfo => !slaveDeviceIds.Contains(deviceIoInfo.DeviceInfo.Id)))
            {
                return true;
            }

            var deviceIoInfoIds = from deviceIoInfo in deviceIoInfos
                                  select deviceIoInfo.DeviceInfo.Id;
            if (_slaveDevices.Any(slaveDevice => !deviceIoInfoIds.Contains(slaveDevice.DeviceInfo.Id)))
            {
                return true;
            }

            return false;
        }

        private bool HasDifferentDeviceInfo(IEnumerable<DeviceIoInfo> deviceIoInfos)
        {
            // Find returns the first slave whose first same-id import entry is missing or whose
            // DeviceInfo does not compare equal; null means every slave matched.
            var result = _slaveDevices.Find(slaveDevice =>
                                            {
                                                var foundDeviceIoInfo =
                                                    deviceIoInfos.FirstOrDefault(item =>
                                                                                 item.DeviceInfo.Id ==
                                                                                 slaveDevice.DeviceInfo.Id);
                                                return (foundDeviceIoInfo == null
                                                            ? true
                                                            : !slaveDevice.DeviceInfo.Equals(
                                                                foundDeviceIoInfo.DeviceInfo));
                                            });

            return result != null;
        }

        private bool HasDifferentVariableInfo(IEnumerable<DeviceIoInfo> deviceIoInfos)
        {
            // Only the pages present in the import are compared. A slave page type that the import
            // lacks is never checked here.
            var result = _slaveDevices.Find(slaveDevice =>
                                            {
                                                var foundDeviceIoInfo =
                                                    deviceIoInfos.FirstOrDefault(item => item.DeviceInfo.Id == slaveDevice.DeviceInfo.Id);
                                                if (foundDeviceIoInfo == null)
                                                {
                                                    return true;
                                                }

                                                var variableInfosCreated =
                                                    from variablePageInfo in foundDeviceIoInfo.VariablePageInfos
                                                    select
                                                        new
                                                        {
                                                            variablePageInfo,
                                                            slaveDeviceVariablesInfo =
                                                            slaveDevice.VariableEditorController.
                                                            GetVariablesInfo(variablePageInfo.
                                                                             PageType)
                                                        };
                                                // Equals is called on the imported page with the
                                                // slave's info as argument, so that type's Equals
                                                // decides the result.
                                                var variableInfosWhichAreNotEqual = variableInfosCreated.Where(
                                                    item => !(item.variablePageInfo.Equals(item.slaveDeviceVariablesInfo))).
                                                                                                         Select(
                                                                                                             item =>
                                                                                                             item.
                                                                                                                 variablePageInfo);
                                                return (variableInfosWhichAreNotEqual.Any());
                                            });

            return result != null;
        }

        #endregion

        #region ISlaveDevices

        /// <summary>
        ///   Gets/ Sets a value indicating whether the storage of the actual device data is required.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the device data has to be stored; otherwise, <c>false</c>.
        /// </value>
        public bool StorageOfDataRequired { get; set; }

        /// <summary>
        /// Load reads exactly this order, so the writes here and the reads there must change
        /// together.
        /// </summary>
        public void Save(PersistenceStream persistenceStream)
        {
            var topologyManagerMetaInformation = new PersistenceMetaInformation(MetaInformationId.TopologyManager,
                                                                                PersistanceVersion);

            persistenceStream.WriteHeaderInformation(topologyManagerMetaInformation);
            // The writer is not disposed; disposing a BinaryWriter also closes the stream beneath
            // it.
            var binaryWriter = new BinaryWriter(persistenceStream);

            binaryWriter.Write(_slaveDevices.Count);
            foreach (SlaveDeviceModel slaveDevice in _slaveDevices)
            {
                // Each slave writes its own part into the same stream, between the count and the
                // trailing string.
                slaveDevice.Save(persistenceStream);
            }

            // Written length-prefixed and read back with ReadString as the last item of this
            // block.
            binaryWriter.Write(LastCreatedAssemblies);
        }

        /// <summary>
        ///   Loads all available information from the given stream.
        /// </summary>
        /// <param name="persistenceStream"> The persistence stream. </param>
        /// <param name="topologyManagerMetaInformation"> Meta-information about the TopologyManager. </param>
        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation topologyManagerMetaInformation)
        {
            // Loaded slaves are appended to the existing list, which is not cleared first.
            byte version = topologyManagerMetaInformation.Version;
            switch (version)
            {
                case PersistanceVersion:
                    {
                        HandlePersistenceVersionOne(persistenceStream);
                        break;
                    }
            }
        }

        private void HandlePersistenceVersionOne(PersistenceStream persistenceStream)
        {
            var binaryReader = new BinaryReader(persistenceStream);
            // Count written by Save ahead of the slave entries.
            int numberOfCanSlaveDeviceModels = binaryReader.ReadInt32();
            for (int slaveDeviceModelNumber = 0;
                 slaveDeviceModelNumber < numberOfCanSlaveDeviceModels;
                 slaveDeviceModelNumber++)
            {
                // Each slave entry starts with its own header. A header with any other id adds no
                // device and reads no payload.
                PersistenceMetaInformation metaInformation = persistenceStream.ReadPersistenceHeader();
                switch (metaInformation.MetaInformationId)
                {
                    case MetaInformationId.CanSlaveDeviceModel:
                        {
                            // The device id follows the header and is read here, before the
                            // model's own Load reads the rest of its entry.
                            string deviceId = binaryReader.ReadString();
                            var canSlave = new CanSlaveDeviceModel(deviceId);
                            // The updater is switched off for Initialize, Load and Apply and on
                            // again only after them; if one of them throws, it stays off.
                            canSlave.IoModel.EnableDeviceNameUpdater = false;
                            canSlave.Initialize();
                            canSlave.Load(persistenceStream, metaInformation);
                            // Only this slave is applied, so loading does not set
                            // StorageOfDataRequired.
                            canSlave.Apply();
                            canSlave.IoModel.EnableDeviceNameUpdater = true;
                            _slaveDevices.Add(canSlave);
                        }
                        break;
                }
            }

            // Read after all slave entries, matching its position at the end of Save.
            LastCreatedAssemblies = binaryReader.ReadString();
        }

        #endregion
    }
}
