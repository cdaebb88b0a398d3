namespace SyvoRio {
    
    
    public class ErrorResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ErrorResources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SolsaRia.Resources.ErrorResources", typeof(ErrorResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static string ContentToLong {
            get {
                return ResourceManager.GetString("ContentToLong", resourceCulture);
            }
        }
        
        public static string MandatoryField {
            get {
                return ResourceManager.GetString("MandatoryField", resourceCulture);
            }
        }
        
        public static string NumericField {
            get {
                return ResourceManager.GetString("NumericField", resourceCulture);
            }
        }
        
        public static string NoModule {
            get {
                return ResourceManager.GetString("NoModule", resourceCulture);
            }
        }
    }
}
