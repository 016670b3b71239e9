namespace Journal.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Journal.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string PatientInfoErrMsg {
            get {
                return ResourceManager.GetString("PatientInfoErrMsg", resourceCulture);
            }
        }

        internal static string PatientInfoErrCap {
            get {
                return ResourceManager.GetString("PatientInfoErrCap", resourceCulture);
            }
        }

        internal static string NoPatientMsg {
            get {
                return ResourceManager.GetString("NoPatientMsg", resourceCulture);
            }
        }

        internal static string NoPatientCaption {
            get {
                return ResourceManager.GetString("NoPatientCaption", resourceCulture);
            }
        }

        internal static string SaveChangesMsg {
            get {
                return ResourceManager.GetString("SaveChangesMsg", resourceCulture);
            }
        }

        internal static string SaveChangesCaption {
            get {
                return ResourceManager.GetString("SaveChangesCaption", resourceCulture);
            }
        }
    }
}
