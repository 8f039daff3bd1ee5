// Stand-in for the dtmManager parameter framework: the parameters of a model or of one of its groups.
using System;
using System.Collections.Generic;
using System.Linq;
using MmSoftware.DtmManager.Parameter.Groups;
using MmSoftware.DtmManager.Parameter.SEFXMParameters;
using MmSoftware.DtmManager.Parameter.Types;

namespace MmSoftware.DtmManager.Parameter.ParameterAccess
{
    public interface IParameterBrowser
    {
        IParameter GetParameter(string parameterId);
    }

    public interface IWorkingCopy
    {
        bool IsDirty { get; }

        ParameterCollection ParameterAccess { get; }

        GroupCollection GroupAccess { get; }

        void CommitChanges();

        void UndoChanges();
    }

    /// <summary>
    /// A model's collection holds every parameter of the model; a group's collection holds the group's
    /// members, and what it adds or removes is added to or removed from the model too.
    /// </summary>
    public class ParameterCollection : IParameterBrowser
    {
        private readonly List<OfflineParameter> _parameters = new List<OfflineParameter>();
        private readonly List<ParameterCollection> _groupCollections = new List<ParameterCollection>();
        private readonly ParameterCollection _model;
        private readonly Action<OfflineParameter, ushort> _propertyChanged;

        internal ParameterCollection(Action<OfflineParameter, ushort> propertyChanged)
        {
            _propertyChanged = propertyChanged;
        }

        internal ParameterCollection(ParameterCollection model)
        {
            _model = model;
            model._groupCollections.Add(this);
        }

        public IEnumerable<IParameter> AllParameters
        {
            get { return Members; }
        }

        internal List<OfflineParameter> Members
        {
            get { return _parameters.ToList(); }
        }

        public IParameter GetParameter(string parameterId)
        {
            return _parameters.FirstOrDefault(parameter => parameter.Id == parameterId);
        }

        /// <summary>
        /// Creates a parameter of the given type name, or returns null for a type it does not know.
        /// </summary>
        public IParameter AddParameter(string parameterId, string typeName)
        {
            OfflineParameter parameter = typeName switch
            {
                nameof(StringOfflineParameter) => new StringOfflineParameter(parameterId),
                nameof(EnumerationOfflineParameter) => new EnumerationOfflineParameter(parameterId),
                nameof(EditableEnumerationOfflineParameter) => new EditableEnumerationOfflineParameter(parameterId),
                nameof(AuthedAddressOfflineParameter) => new AuthedAddressOfflineParameter(parameterId),
                _ => null
            };

            if (parameter != null)
            {
                Add(parameter);
            }

            return parameter;
        }

        /// <summary>
        /// Removes the parameter from the model and from all its groups.
        /// </summary>
        public void RemoveParameter(string parameterId)
        {
            if (_model != null)
            {
                _model.RemoveParameter(parameterId);
                return;
            }

            _parameters.RemoveAll(parameter => parameter.Id == parameterId);
            _groupCollections.ForEach(group => group._parameters.RemoveAll(parameter => parameter.Id == parameterId));
        }

        internal void Add(OfflineParameter parameter, bool replaceExisting = true)
        {
            var index = _parameters.FindIndex(existing => existing.Id == parameter.Id);
            if (index >= 0 && !replaceExisting)
            {
                return;
            }

            if (index >= 0)
            {
                _parameters[index] = parameter;
            }
            else
            {
                _parameters.Add(parameter);
            }

            if (_model != null)
            {
                _model.Add(parameter, replaceExisting);
            }
            else
            {
                parameter.PropertyChanged = _propertyChanged;
            }
        }

        /// <summary>
        /// Makes the given parameters the members again: those added since are removed, those removed come back.
        /// </summary>
        internal void Restore(List<OfflineParameter> members)
        {
            foreach (var parameter in _parameters.Except(members).ToList())
            {
                RemoveParameter(parameter.Id);
            }

            _parameters.Clear();
            members.ForEach(parameter => Add(parameter));
        }
    }
}
