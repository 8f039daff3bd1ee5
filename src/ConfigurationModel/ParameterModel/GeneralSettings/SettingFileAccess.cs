using MELSALIO.FXM.UtilityLib;

namespace MELSALIO.FXM.ConfigurationModel
{
    /// <summary>
    /// The link for accessing the setting file.
    /// </summary>
    public static class SettingFileAccess
    {
        /// <summary>
        /// The settings reader.
        /// </summary>
        public static DtmSettingsReader SettingsReader { get; set; }
    }
}
