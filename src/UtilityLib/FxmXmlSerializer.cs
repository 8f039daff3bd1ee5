/*
 * Turns an object into XML text using its runtime type, and turns XML text back into an object of
 * a given type, with a new XmlSerializer on each call.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace MELSALIO.FXM.UtilityLib
{
    public static class FxmXmlSerializer
    {
        public static string Serialize(object value)
        {
            var writer = new StringWriter();
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            return writer.ToString();
        }

        public static object Deserialize(Type type, string xml)
        {
            return new XmlSerializer(type).Deserialize(new StringReader(xml));
        }
    }
}
