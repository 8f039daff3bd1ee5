/*
 * Base model for one slave device. It owns an IoModel, a DeviceInfo built on that IoModel and a
 * VariableEditorController, all created or named from the slave id given to the constructor. Save
 * writes a SlaveDevice header, the slave id and each part's own block, closed by an end tag; Load
 * hands nested headers to the parts until it reads that end tag. Initialize sets up the IoModel
 * and the editor pages, while Apply and Cancel commit or undo the IoModel and the editor together.
 * CompareTo orders slaves by DeviceInfo.Address.
 */
using System;
using System.Collections.Generic;
using MELSALIO.FXM.Exceptions;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;
using MELSALIO.FXM.VariableEditor;
using MELSALIO.FXM.VariableEditor.DataModel;
using System.IO;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice
{
    /// <summary>
    /// Model for one Slave.
    /// </summary>
    public abstract class SlaveDeviceModel : IPersistable, IComparable
    {
        private const byte PersistanceVersion = 1;

        /// <summary>
        /// Manage IO structures and Variables for one device.
        /// </summary>
        private readonly VariableEditorController _variableEditorController = new VariableEditorController();      
        private readonly IoModel _ioModel;
        private readonly string _slaveId;

        /// <summary>
        /// Storage of the data required flag.
        /// </summary>
        public bool StorageOfDataRequired { get; set; }

        public void Save(PersistenceStream persistenceStream)
        {
            var slaveDeviceModelMetaInfo = new PersistenceMetaInformation(MetaInformationId.SlaveDevice, PersistanceVersion);
            persistenceStream.WriteHeaderInformation(slaveDeviceModelMetaInfo);

            SaveSlaveId(persistenceStream);
            DeviceInfo.Save(persistenceStream);
            _ioModel.Save(persistenceStream);
            _variableEditorController.Save(persistenceStream);

            // The same meta information object is reused with its id switched to EndTag, so this
            // end tag carries version 1, unlike the version 0 end tag that closes the whole
            // configuration.
            slaveDeviceModelMetaInfo.MetaInformationId = MetaInformationId.EndTag;
            persistenceStream.WriteHeaderInformation(slaveDeviceModelMetaInfo);
        }

        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation slaveDeviceModelMetaInformation)
        {
            var metaInfoVersion = slaveDeviceModelMetaInformation.Version;

            if (metaInfoVersion != PersistanceVersion)
            {
                return;
            }

            HandlePersistenceVersionOne(persistenceStream);
        }
        
        private void SaveSlaveId(PersistenceStream persistenceStream)
        {
            var writer = new BinaryWriter(persistenceStream);
            writer.Write(_slaveId);
        }

        /// <summary>
        /// Reading starts with a header right away; the slave id that Save writes after the
        /// SlaveDevice header is not read here, so the stream must already be past it.
        /// </summary>
        private void HandlePersistenceVersionOne(PersistenceStream persistenceStream)
        {
            var endTagFound = false;

            // Ends only on an EndTag header. A block with any other unhandled id is skipped
            // without reading its payload, and the handled parts may appear in any order.
            while (endTagFound == false)
            {
                var metaInformation = persistenceStream.ReadPersistenceHeader();

                switch (metaInformation.MetaInformationId)
                {
                    case MetaInformationId.IOModel:
                        {
                            _ioModel.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.VariableEditor:
                        {
                            VariableEditorController.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.DeviceInfo:
                        {
                            DeviceInfo.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.EndTag:
                        {
                            endTagFound = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Store network specific informations like IP address and back reference to the device description.
        /// </summary>
        public DeviceInfo DeviceInfo { get; private set; }

        public VariableEditorController VariableEditorController
        {
            get { return _variableEditorController; }
        }

        public IoModel IoModel
        {
            get { return _ioModel; }
        }

        protected SlaveDeviceModel(string slaveId)
        {
            _slaveId = slaveId;
            _ioModel = new IoModel(_slaveId);
            DeviceInfo = new DeviceInfo(_ioModel);
            // For slave id "3" the editor id becomes "ViewDeviceIoVariable3", so distinct slave
            // ids give distinct editor ids.
            _variableEditorController.Id = "ViewDeviceIoVariable" + _slaveId;

        }

        public void Initialize()
        {
            // The IoModel is initialized first; the editor pages then take their sizes from
            // DeviceInfo, which was built with this IoModel.
            _ioModel.Initialize();
            InitializeVariableEditorController();
        }

        /// <summary>
        /// Commits the IoModel and then the editor; Cancel undoes them in the same order.
        /// </summary>
        public void Apply()
        {
            _ioModel.CommitChanges();
            _variableEditorController.Apply();
        }

        public void Cancel()
        {
            _ioModel.UndoChanges();
             _variableEditorController.Cancel();
        }

        /// <summary>
        /// Compares slaves according to its address.
        /// </summary>
        /// <param name="slaveDeviceModel">Slave to compare with.</param>
        /// <returns>1 (bigger), 0 (same) ,-1 (smaller).</returns>
        public int CompareTo(object slaveDeviceModel)
        {
            // Orders by DeviceInfo.Address: with addresses 5 and 3 the result is 1, swapped it is
            // -1, and equal addresses give 0. A null argument, or one that is not a
            // SlaveDeviceModel, fails inside the try and surfaces as an FxmException without the
            // original exception attached.
            var cmpTo = 0;

            try
            {
                var slave = (SlaveDeviceModel)slaveDeviceModel;

                if (DeviceInfo.Address > slave.DeviceInfo.Address)
                {
                    cmpTo = 1;
                }
                else if (DeviceInfo.Address < slave.DeviceInfo.Address)
                {
                    cmpTo = -1;
                }

                return cmpTo;
            }
            catch (Exception)
            {
                throw new FxmException("Failed to compare SlaveDeviceModel.");
            }
        }

        private void InitializeVariableEditorController()
        {
            // Builds four pages in the order Input, InputBits, Output, OutputBits. Each bit page
            // gets the same TotalSize as its byte page, so an InputSize of 8 gives 8 to both Input
            // and InputBits.
            var variablePageInfos = new List<VariablePageInfo>();

            var variablePageInfo = new VariablePageInfo
            {
                PageType = VariablePageType.Input,
                TotalSize = DeviceInfo.InputSize
            };

            
            variablePageInfos.Add(variablePageInfo);

            var variablePageInfo1 = new VariablePageInfo
            {
                PageType = VariablePageType.InputBits,
                TotalSize = DeviceInfo.InputSize
            };

            variablePageInfos.Add(variablePageInfo1);

            var variablePageInfo2 = new VariablePageInfo
            {
                PageType = VariablePageType.Output,
                TotalSize = DeviceInfo.OutputSize
            };

            variablePageInfos.Add(variablePageInfo2);

            var variablePageInfo3 = new VariablePageInfo
            {
                PageType = VariablePageType.OutputBits,
                TotalSize = DeviceInfo.OutputSize
            };

            variablePageInfos.Add(variablePageInfo3);

            _variableEditorController.Initialize(variablePageInfos);
        }
    }
}
