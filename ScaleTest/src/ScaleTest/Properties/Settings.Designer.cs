namespace ScaleTest.Properties {
    /// <summary>
    /// The scale test's settings. Each default is the fallback that the code uses when the setting
    /// cannot be read; the application's .config file may override them.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>Base address of the service's HTTP API.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:9015/")]
        public string apiAddress {
            get {
                return ((string)(this["apiAddress"]));
            }
        }
        
        /// <summary>"on" writes the test log.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("on")]
        public string Log {
            get {
                return ((string)(this["Log"]));
            }
        }
        
        /// <summary>"yes" trims the log when it passes MaximumLogSize.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("yes")]
        public string RestrictLogSize {
            get {
                return ((string)(this["RestrictLogSize"]));
            }
        }
        
        /// <summary>Largest log file, in bytes (5 * 1024 * 1024).</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5242880")]
        public int MaximumLogSize {
            get {
                return ((int)(this["MaximumLogSize"]));
            }
        }
        
        /// <summary>Weight per millivolt of load-cell output.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("667")]
        public double lbsPerMV {
            get {
                return ((double)(this["lbsPerMV"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double minimumLoadCellMV {
            get {
                return ((double)(this["minimumLoadCellMV"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7.5")]
        public double maximumLoadCellMV {
            get {
                return ((double)(this["maximumLoadCellMV"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-7")]
        public double minimumPitchAngle {
            get {
                return ((double)(this["minimumPitchAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7")]
        public double maximumPitchAngle {
            get {
                return ((double)(this["maximumPitchAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-3")]
        public double minimumRollAngle {
            get {
                return ((double)(this["minimumRollAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public double maximumRollAngle {
            get {
                return ((double)(this["maximumRollAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-2")]
        public double warningLowPitchAngle {
            get {
                return ((double)(this["warningLowPitchAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double warningHighPitchAngle {
            get {
                return ((double)(this["warningHighPitchAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-2")]
        public double warningLowRollAngle {
            get {
                return ((double)(this["warningLowRollAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double warningHighRollAngle {
            get {
                return ((double)(this["warningHighRollAngle"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.95")]
        public double minimumSingleWeightCheckPercent {
            get {
                return ((double)(this["minimumSingleWeightCheckPercent"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.05")]
        public double maximumSingleWeightCheckPercent {
            get {
                return ((double)(this["maximumSingleWeightCheckPercent"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.95")]
        public double minimumCornerWeightCheckPercent {
            get {
                return ((double)(this["minimumCornerWeightCheckPercent"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.05")]
        public double maximumCornerWeightCheckPercent {
            get {
                return ((double)(this["maximumCornerWeightCheckPercent"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double maximumForkEmptyWeight {
            get {
                return ((double)(this["maximumForkEmptyWeight"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double maximumCornerDifferenceAB {
            get {
                return ((double)(this["maximumCornerDifferenceAB"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double maximumCornerDifferenceCD {
            get {
                return ((double)(this["maximumCornerDifferenceCD"]));
            }
        }
    }
}
