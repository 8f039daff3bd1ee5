/*
 * Holds one saved parameter's id and runtime type name, written as XML attributes.
 */
using System.Xml.Serialization;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.PersistenceModel
{
    public class ParameterInfo
    {
        [XmlAttribute]
        public string ParameterId { get; set; }

        [XmlAttribute]
        public string ParameterType { get; set; }
    }
}
