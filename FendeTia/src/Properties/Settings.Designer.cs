namespace FendeTia.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int OldCRCValue {
            get {
                return ((int)(this["OldCRCValue"]));
            }
            set {
                this["OldCRCValue"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Global")]
        public string CustomerServiceCountry {
            get {
                return ((string)(this["CustomerServiceCountry"]));
            }
            set {
                this["CustomerServiceCountry"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Global")]
        public string CustomerServiceCountryName {
            get {
                return ((string)(this["CustomerServiceCountryName"]));
            }
            set {
                this["CustomerServiceCountryName"] = value;
            }
        }
    }
}
