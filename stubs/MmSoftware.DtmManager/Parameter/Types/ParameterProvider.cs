// Stand-in for the dtmManager parameter framework: reads and writes parameter values as text.
using System;
using System.Globalization;
using MmSoftware.DtmManager.Parameter.ParameterAccess;

namespace MmSoftware.DtmManager.Parameter.Types
{
    public class ParameterProvider
    {
        public static ParameterProvider Instance { get; } = new ParameterProvider();

        /// <summary>
        /// Sets the working value from its text: a string as is, an enumeration by its entry value.
        /// </summary>
        public void SetValue(ref IParameter parameter, string value)
        {
            switch (parameter)
            {
                case StringOfflineParameter stringParameter:
                    stringParameter.SetValue(value);
                    break;
                case EnumerationOfflineParameter enumerationParameter:
                    enumerationParameter.SetValue(int.Parse(value, CultureInfo.InvariantCulture));
                    break;
                default:
                    throw new ArgumentException("No parameter that takes a text value: " + parameter?.Id);
            }
        }

        /// <summary>
        /// The working value: the string, or the entry value of an enumeration.
        /// </summary>
        public object GetValue(ParameterCollection parameterAccess, string parameterId)
        {
            return parameterAccess.GetParameter(parameterId).TryGetValue<object>(OfflineParameter.ValuePropertyId, null);
        }
    }
}
