namespace GPReportApp.Properties {

    /// <summary>
    ///   The report's texts shared by the report window and the report parser (UIStrings.resx).
    /// </summary>
    public class UIStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GPReportApp.Properties.UIStrings", typeof(UIStrings).Assembly);
                }
                return resourceMan;
            }
        }

        public static string IDS_APP_TOOLTIP_PRINTED_TEXT {
            get { return ResourceManager.GetString("IDS_APP_TOOLTIP_PRINTED_TEXT"); }
        }

        public static string IDS_APP_TOOLTIP_SAVED_TEXT {
            get { return ResourceManager.GetString("IDS_APP_TOOLTIP_SAVED_TEXT"); }
        }

        public static string IDS_APP_WEEK_OF_TEXT {
            get { return ResourceManager.GetString("IDS_APP_WEEK_OF_TEXT"); }
        }

        public static string IDS_TEXT_FOR_NETWORKPRINTER {
            get { return ResourceManager.GetString("IDS_TEXT_FOR_NETWORKPRINTER"); }
        }
    }
}
