/*
 * Provides one shared application-settings object through a static accessor, so callers use
 * Settings.Default instead of making their own instances.
 */
namespace TalriVo.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// Created once when the type initializes; Synchronized wraps it so access from several
        /// threads is synchronized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        public Settings() {
        }
    }
}
