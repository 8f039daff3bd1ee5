// Stand-in for the dtmManager parameter framework: a model of offline parameters, its groups and its rules.
using System;
using System.Collections.Generic;
using System.Linq;
using MmSoftware.DtmManager.Globalization;
using MmSoftware.DtmManager.Parameter.Groups;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Rules;
using MmSoftware.DtmManager.Parameter.Types;

namespace MmSoftware.DtmManager.Parameter
{
    public abstract class OfflineParameterModel
    {
        private readonly List<(string SourceId, ushort SourcePropertyId, Action<OfflineParameter> Run)> _rules =
            new List<(string SourceId, ushort SourcePropertyId, Action<OfflineParameter> Run)>();

        private EnableRulesFlags _rulesFlags = EnableRulesFlags.Normal;

        protected OfflineParameterModel()
        {
            ParameterAccess = new ParameterCollection(OnPropertyChanged);
            GroupAccess = new GroupCollection(ParameterAccess);
            DefaultParameterGroup = new ParameterGroup("DefaultParameterGroup", ParameterAccess);
        }

        /// <summary>
        /// Every parameter of the model, those of its groups included
        /// </summary>
        public ParameterCollection ParameterAccess { get; }

        public GroupCollection GroupAccess { get; }

        /// <summary>
        /// The group that the Add methods put parameters in
        /// </summary>
        public IParameterGroupWorkingCopy DefaultParameterGroup { get; }

        protected void AddStringParameter(string parameterId, ResourceToken label, string defaultValue, ResourceToken unit, bool isEditable)
        {
            DefaultParameterGroup.ParameterAccess.Add(new StringOfflineParameter(parameterId, defaultValue));
        }

        protected void AddEnumParameter(string parameterId, ResourceToken label, List<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit, bool isEditable)
        {
            DefaultParameterGroup.ParameterAccess.Add(new EnumerationOfflineParameter(parameterId, defaultEntry.Value) { Entries = entries });
        }

        protected void AddEditableEnumParameter(string parameterId, ResourceToken label, List<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit, bool isEditable)
        {
            DefaultParameterGroup.ParameterAccess.Add(new EditableEnumerationOfflineParameter(parameterId, defaultEntry.Value) { Entries = entries });
        }

        /// <summary>
        /// The text of a resource key; the stand-in has no translations, so the key is the text.
        /// </summary>
        protected ResourceToken T(string resourceKey)
        {
            return new ResourceToken(resourceKey);
        }

        /// <summary>
        /// A constant text
        /// </summary>
        protected ResourceToken C(string text)
        {
            return new ResourceToken(text);
        }

        /// <summary>
        /// Sets the working value of every parameter to its default.
        /// </summary>
        protected void ApplyDefaultValues()
        {
            ParameterAccess.Members.ForEach(parameter => parameter.ApplyDefaultValue());
        }

        /// <summary>
        /// A view over the parameters and groups of the model
        /// </summary>
        public IWorkingCopy CreateWorkingCopy()
        {
            return new ModelWorkingCopy(this);
        }

        protected void AddReferenceRule(string sourceParameterId, ushort sourcePropertyId, string targetParameterId, ushort targetPropertyId, ReferenceAction action, object actionState)
        {
            _rules.Add((sourceParameterId, sourcePropertyId, source =>
            {
                var target = ParameterAccess.GetParameter(targetParameterId) as OfflineParameter;
                target?.SetProperty(targetPropertyId, action(source, target, actionState));
            }));
        }

        protected void AddPostValidation(string sourceParameterId, ushort sourcePropertyId, string targetParameterId, PostValidateAction action, object actionState)
        {
            _rules.Add((sourceParameterId, sourcePropertyId, source =>
                source.SetProperty(OfflineParameter.IsValueValidPropertyId, action(source, ParameterAccess.GetParameter(targetParameterId), actionState))));
        }

        protected void EnableRules(EnableRulesFlags flags)
        {
            _rulesFlags = flags;
        }

        private void OnPropertyChanged(OfflineParameter parameter, ushort propertyId)
        {
            if (_rulesFlags == EnableRulesFlags.Import)
            {
                return;
            }

            foreach (var rule in _rules.Where(rule => rule.SourceId == parameter.Id && rule.SourcePropertyId == propertyId).ToList())
            {
                rule.Run(parameter);
            }
        }

        private class ModelWorkingCopy : IWorkingCopy
        {
            private readonly OfflineParameterModel _model;

            public ModelWorkingCopy(OfflineParameterModel model)
            {
                _model = model;
            }

            public bool IsDirty
            {
                get { return ParameterAccess.AllParameters.Any(parameter => parameter.IsDirty); }
            }

            public ParameterCollection ParameterAccess
            {
                get { return _model.ParameterAccess; }
            }

            public GroupCollection GroupAccess
            {
                get { return _model.GroupAccess; }
            }

            public void CommitChanges()
            {
                ParameterAccess.Members.ForEach(parameter => parameter.CommitChanges());
            }

            public void UndoChanges()
            {
                ParameterAccess.Members.ForEach(parameter => parameter.UndoChanges());
            }
        }
    }
}
