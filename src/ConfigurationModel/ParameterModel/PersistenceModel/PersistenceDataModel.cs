/*
 * Describes parameter groups as an XML-serializable tree. The root holds groups, and each group
 * has an id attribute, nested groups and parameter entries. The constructors create empty lists so
 * callers can add items right away.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.PersistenceModel
{
    public class PersistenceDataModel
    {
        public PersistenceDataModel()
        {
            ChildGroups = new List<PersistenceGroup>();
        }

        [XmlElement("PersistenceGroup")]
        public List<PersistenceGroup> ChildGroups { get; set; }
    }


    public class PersistenceGroup
    {
        public PersistenceGroup()
        {
            ChildGroups = new List<PersistenceGroup>();
            Parameters = new List<ParameterInfo>();
        }

        /// <summary>
        /// Nested groups use the same element name, PersistenceGroup, as the root's list.
        /// </summary>
        [XmlElement("PersistenceGroup")]
        public List<PersistenceGroup> ChildGroups { get; set; }

        [XmlElement("Parameter")]
        public List<ParameterInfo> Parameters { get; set; }

        [XmlAttribute]
        public string GroupId { get; set; }
    }
}
