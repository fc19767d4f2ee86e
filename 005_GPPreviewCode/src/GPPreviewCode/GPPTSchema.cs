/*
 * Collects, as compile-time constants, the namespace URIs, namespace prefixes, element and
 * attribute names, property and value names and bits-per-pixel figures used to read or write print
 * ticket and print capabilities XML in the Print Schema format. The class holds no state and no
 * behavior. A private constructor keeps it from being created, so callers reach each name through
 * the class.
 */
namespace GPPreviewCode
{
    /// <summary>
    /// No access modifier, so the class is internal and only this assembly can refer to these
    /// names.
    /// </summary>
    class GPPTSchema
    {
        /// <summary>
        /// XML Schema instance and definition namespaces. SCHEMA_TYPE is the local name of the
        /// xsi:type attribute, and the four names after it are built-in XML Schema type names that
        /// can stand as its value.
        /// </summary>
        public const string SCHEMA_INST_URI = "http://www.w3.org/2001/XMLSchema-instance";
        public const string SCHEMA_DEF_URI = "http://www.w3.org/2001/XMLSchema";
        public const string SCHEMA_TYPE = "type";
        public const string SCHEMA_INTEGER = "integer";
        public const string SCHEMA_DECIMAL = "decimal";
        public const string SCHEMA_STRING = "string";
        public const string SCHEMA_QNAME = "QName";
        public const string SCHEMA_CONDITIONAL = "Conditional";
        public const string SCHEMA_UNCONDITIONAL = "Unconditional";
        public const string SCHEMA_OPTIONAL = "Optional";

        /// <summary>
        /// Print Schema framework and public keyword namespaces. The element names below belong to
        /// the framework namespace, while feature and option names such as PageMediaSize come from
        /// the keyword namespace.
        /// </summary>
        public const string FRAMEWORK_URI = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        public const string KEYWORDS_URI = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        public const string FEATURE_ELEMENT_NAME = "Feature";
        public const string OPTION_ELEMENT_NAME = "Option";
        public const string PARAM_INIT_ELEMENT_NAME = "ParameterInit";
        public const string PARAM_REF_ELEMENT_NAME = "ParameterRef";
        public const string PARAM_DEF_ELEMENT_NAME = "ParameterDef";
        public const string SCORED_PROP_ELEMENT_NAME = "ScoredProperty";
        public const string PROPERTY_ELEMENT_NAME = "Property";
        public const string VALUE_ELEMENT_NAME = "Value";
        public const string NAME_ATTRIBUTE_NAME = "name";
        public const string CONSTRAINED_ATTRIBUTE_NAME = "constrained";
        /// <summary>
        /// The two values a SelectionType property takes: PickOne allows one option of a feature to
        /// be chosen, PickMany allows several.
        /// </summary>
        public const string PICKONE_VALUE_NAME = "PickOne";
        public const string PICKMANY_VALUE_NAME = "PickMany";
        public const string SELECTIONTYPE_VALUE_NAME = "SelectionType";
        public const string DATATYPE_VALUE_NAME = "DataType";
        public const string DEFAULTVAL_VALUE_NAME = "DefaultValue";
        public const string MAX_VALUE_NAME = "MaxValue";
        public const string MIN_VALUE_NAME = "MinValue";
        public const string MAX_LENGTH_NAME = "MaxLength";
        public const string MIN_LENGTH_NAME = "MinLength";
        public const string MULTIPLE_VALUE_NAME = "Multiple";
        public const string MANDATORY_VALUE_NAME = "Mandatory";
        public const string UNITTYPE_VALUE_NAME = "UnitType";
        public const string DISPLAYNAME_VALUE_NAME = "DisplayName";

        /// <summary>
        /// Local names of the two root elements, one for each kind of document.
        /// </summary>
        public const string PRINTTICKET_NAME = "PrintTicket";
        public const string PRINTCAPABILITIES_NAME = "PrintCapabilities";
        public const string PRIVATE_URI = "http://www.ptpc.example/printing/ptpc/2008/ZalviDor";

        /// <summary>
        /// xmlns is the reserved prefix for namespace declarations; xsi, xsd, psf and psk are the
        /// usual prefixes for the instance, definition, framework and keyword namespaces.
        /// </summary>
        public const string XML_NS_PREFIX = "xmlns";
        public const string GP_NS_PREFIX = "gpprint";
        public const string XSI_NS_PREFIX = "xsi";
        public const string XSD_NS_PREFIX = "xsd";
        public const string FW_NS_PREFIX = "psf";
        public const string KW_NS_PREFIX = "psk";

        public const string VERSION = "version";
        
        //MediaSize Constants
		public const string MEDIASIZE_WIDTH = "MediaSizeWidth";
		/// <summary>
		/// Scored property names inside a PageMediaSize option, plus the PageImageableSize property
		/// with its ImageableArea origin and extent names.
		/// </summary>
		public const string MEDIASIZE_HEIGHT = "MediaSizeHeight";
        public const string MEDIASIZE_NAME = "PageMediaSize";
		public const string MEDIASIZE_PAGEIMAGEABLESIZE = "PageImageableSize";
		public const string MEDIASIZE_IMAGEABLESIZEWIDTH = "ImageableSizeWidth";
		public const string MEDIASIZE_IMAGEABLESIZEHEIGHT = "ImageableSizeHeight";
		public const string MEDIASIZE_IMAGEABLEAREA = "ImageableArea";
        public const string MEDIASIZE_ORIGINWIDTH = "OriginWidth";
        public const string MEDIASIZE_ORIGINHEIGHT = "OriginHeight";
        public const string MEDIASIZE_EXTENTWIDTH = "ExtentWidth";
        public const string MEDIASIZE_EXTENTHEIGHT = "ExtentHeight";

        //Collate and Copies constants
        public const string CC_NAME = "JobCopiesAllDocuments";
        /// <summary>
        /// Unit name for the JobCopiesAllDocuments parameter, followed by the collate feature and
        /// its two option names.
        /// </summary>
        public const string CC_UNITTYPE = "copies";
        public const string CC_COLLATENAME = "JobCollateAllDocuments";
        public const string CC_COLLATED = "Collated";
        public const string CC_UNCOLLATED = "Uncollated";

        //Orientation Constants
        public const string ORIENT_NAME = "PageOrientation";
        public const string ORIENT_PORTRAIT = "Portrait";
        public const string ORIENT_LANDSCAPE = "Landscape";

        //MediaType Constants
        public const string MEDIATYPE_NAME = "PageMediaType";

        //InputBin Constants
        public const string INPUTBIN_NAME = "PageInputBin";

        //OutputBin Constants
        public const string OUTPUTBIN_NAME = "PageOutputBin";

        //ColorMode Constants
        public const string COLORMODE_NAME = "PageOutputColor";
        /// <summary>
        /// Option names of the PageOutputColor feature, and the names of the scored properties that
        /// give bits per pixel for each option.
        /// </summary>
        public const string COLORMODE_COLOR = "Color";
        public const string COLORMODE_GRAYSCALE = "Grayscale";
        public const string COLORMODE_DEVICEBPP = "DeviceBitsPerPixel";
        public const string COLORMODE_DRIVERBPP = "DriverBitsPerPixel";

        /// <summary>
        /// Bits per pixel paired with those properties: 8 for grayscale and 24 for color, the same
        /// value for device and driver.
        /// </summary>
        public const int CM_GRAYSCALE_DEVICEBPP = 8;
        public const int CM_GRAYSCALE_DRIVERBPP = 8;
        public const int CM_COLOR_DEVICEBPP = 24;
        public const int CM_COLOR_DRIVERBPP = 24;

        //PageQuality Constants
        public const string PQ_POQ_NAME = "PageOutputQuality";
        /// <summary>
        /// PQ_NAME names the PageResolution feature, not output quality, which is PQ_POQ_NAME;
        /// resolution options carry X and Y resolution scored properties and a qualitative
        /// resolution name.
        /// </summary>
        public const string PQ_NAME = "PageResolution";
        public const string PQ_RESX = "ResolutionX";
        public const string PQ_RESY = "ResolutionY";
        public const string PQ_QUALITATIVE_RES = "QualitativeResolution";

        //GP_DevMode_Data Constant
        public const string GP_DEVMODE_NAME = "JobGPData";
        /// <summary>
        /// Unit name for the JobGPData parameter, whose value is carried as base64 text.
        /// </summary>
        public const string GP_DEVMODE_UNITTYPE = "base64";

        /// <summary>
        /// Private so the class cannot be instantiated; it is used only for its constants.
        /// </summary>
        private GPPTSchema()
        {
        }
    }
}
