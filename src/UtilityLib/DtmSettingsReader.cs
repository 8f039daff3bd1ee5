using System.Linq;
using System.Xml.Linq;

namespace MELSALIO.FXM.UtilityLib
{
    /// <summary>
    /// Reads the settings file: &lt;configuration&gt;&lt;Section&gt;&lt;add key=".." value=".."/&gt;...
    /// </summary>
    public class DtmSettingsReader
    {
        private readonly XDocument _settings;

        public DtmSettingsReader(string configFile)
        {
            _settings = XDocument.Load(configFile);
        }

        /// <summary>
        /// The value of the key in the section, or null
        /// </summary>
        public string GetProperty(string section, string key)
        {
            var entry = _settings.Root?.Element(section)?.Elements("add").FirstOrDefault(element => (string)element.Attribute("key") == key);
            return (string)entry?.Attribute("value");
        }
    }
}
