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
        public static string IDS_APP_PAGES_PRINTED_LABEL {
            get { return ResourceManager.GetString("IDS_APP_PAGES_PRINTED_LABEL"); }
        }

        public static string IDS_APP_PAGES_SAVED_LABEL {
            get { return ResourceManager.GetString("IDS_APP_PAGES_SAVED_LABEL"); }
        }

        public static string IDS_APP_COST_SPENT_LABEL {
            get { return ResourceManager.GetString("IDS_APP_COST_SPENT_LABEL"); }
        }

        public static string IDS_APP_COST_SAVED_LABEL {
            get { return ResourceManager.GetString("IDS_APP_COST_SAVED_LABEL"); }
        }

        public static string IDS_APP_CO2_SAVED_LABEL {
            get { return ResourceManager.GetString("IDS_APP_CO2_SAVED_LABEL"); }
        }

        public static string IDS_APP_TREES_SAVED_LABEL {
            get { return ResourceManager.GetString("IDS_APP_TREES_SAVED_LABEL"); }
        }

        public static string IDS_APP_PRINTER_HEADER {
            get { return ResourceManager.GetString("IDS_APP_PRINTER_HEADER"); }
        }

        public static string IDS_APP_PRINTED_HEADER {
            get { return ResourceManager.GetString("IDS_APP_PRINTED_HEADER"); }
        }

        public static string IDS_APP_SAVED_HEADER {
            get { return ResourceManager.GetString("IDS_APP_SAVED_HEADER"); }
        }

        public static string IDS_APP_BUTTON_CLOSE {
            get { return ResourceManager.GetString("IDS_APP_BUTTON_CLOSE"); }
        }

        public static string IDS_APP_BUTTON_REFRESH {
            get { return ResourceManager.GetString("IDS_APP_BUTTON_REFRESH"); }
        }
    }
}
