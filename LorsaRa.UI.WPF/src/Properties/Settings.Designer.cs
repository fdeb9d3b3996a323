namespace LorsaRa.UI.WPF.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
            LorsaRa.UI.WPF.Properties.Helper.RegisterPersistence(this);
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SerializedUserSettings {
            get {
                return ((string)(this["SerializedUserSettings"]));
            }
            set {
                this["SerializedUserSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UICultureName {
            get {
                return ((string)(this["UICultureName"]));
            }
            set {
                this["UICultureName"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("cs")]
        public string UICultureNames {
            get {
                return ((string)(this["UICultureNames"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CultureName {
            get {
                return ((string)(this["CultureName"]));
            }
            set {
                this["CultureName"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("cs-CZ")]
        public string CultureNames {
            get {
                return ((string)(this["CultureNames"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Northwind Tools Ltd.")]
        public string ApplicationInfo_Company {
            get {
                return ((string)(this["ApplicationInfo_Company"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.vendor.example")]
        public global::System.Uri ApplicationInfo_CompanyUri {
            get {
                return ((global::System.Uri)(this["ApplicationInfo_CompanyUri"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.vendor.example")]
        public global::System.Uri ApplicationInfo_CopyrightUri {
            get {
                return ((global::System.Uri)(this["ApplicationInfo_CopyrightUri"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%AppDescription%")]
        public string ApplicationInfo_Description {
            get {
                return ((string)(this["ApplicationInfo_Description"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ApplicationInfo_License {
            get {
                return ((string)(this["ApplicationInfo_License"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%AppFolder%%UICultureName%/License.htm")]
        public global::System.Uri ApplicationInfo_LicenseUri {
            get {
                return ((global::System.Uri)(this["ApplicationInfo_LicenseUri"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%AppFolder%Data/Images/Logo.png")]
        public global::System.Uri ApplicationInfo_LogoUri {
            get {
                return ((global::System.Uri)(this["ApplicationInfo_LogoUri"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ApplicationInfo_Name {
            get {
                return ((string)(this["ApplicationInfo_Name"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.vendor.example")]
        public global::System.Uri ApplicationInfo_Uri {
            get {
                return ((global::System.Uri)(this["ApplicationInfo_Uri"]));
            }
            set {
                this["ApplicationInfo_Uri"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("793.700787401575,1122.51968503937")]
        public global::System.Windows.Size Report_PageSize {
            get {
                return ((global::System.Windows.Size)(this["Report_PageSize"]));
            }
            set {
                this["Report_PageSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("56.6929133858268,56.6929133858268,56.6929133858268,56.6929133858268")]
        public global::System.Windows.Thickness Report_PageMargin {
            get {
                return ((global::System.Windows.Thickness)(this["Report_PageMargin"]));
            }
            set {
                this["Report_PageMargin"] = value;
            }
        }
    }
}
