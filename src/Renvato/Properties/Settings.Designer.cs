namespace Renvato.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool KeepOnTop {
            get {
                return ((bool)(this[StringDecoder.GetString(1563751998)]));
            }
            set {
                this[StringDecoder.GetString(1563751998)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TimeSelectedIndex {
            get {
                return ((int)(this[StringDecoder.GetString(1563751982)]));
            }
            set {
                this[StringDecoder.GetString(1563751982)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DataSelectedIndex {
            get {
                return ((int)(this[StringDecoder.GetString(1563751958)]));
            }
            set {
                this[StringDecoder.GetString(1563751958)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrendChecked {
            get {
                return ((bool)(this[StringDecoder.GetString(1563752062)]));
            }
            set {
                this[StringDecoder.GetString(1563752062)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DoNotShowMultiGPU {
            get {
                return ((bool)(this[StringDecoder.GetString(1563752041)]));
            }
            set {
                this[StringDecoder.GetString(1563752041)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TimeSelectedIndexSched {
            get {
                return ((int)(this[StringDecoder.GetString(1563752017)]));
            }
            set {
                this[StringDecoder.GetString(1563752017)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DataSelectedIndexSched {
            get {
                return ((int)(this[StringDecoder.GetString(1563752118)]));
            }
            set {
                this[StringDecoder.GetString(1563752118)] = value;
            }
        }
    }
}
