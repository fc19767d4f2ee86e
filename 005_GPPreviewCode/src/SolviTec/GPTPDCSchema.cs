/*
 * Holds only string constants that give the short names of elements, attributes and property
 * values in the TPDC.xml schema, so code that builds or reads that XML can refer to each name by a
 * readable identifier. Every value is one to four letters, and no two constants share a value.
 * They are const, so their values are copied into each assembly that uses them at compile time; if
 * a value changes, those assemblies must be rebuilt.
 */
using System;
using System.Security;

namespace SolviTec
{
    //
    //This class will document the schema we use in TPDC.xml
    //
    class GPTPDCSchema
    {
        //Schema other than the attributes
        public const string SCHEMA_TYPE = "T";
        /// <summary>
        /// The type markers are the base marker "T" followed by one more letter, so each one starts
        /// with SCHEMA_TYPE.
        /// </summary>
        public const string SCHEMA_INTEGER = "TI";
        public const string SCHEMA_DECIMAL = "TD";
        public const string SCHEMA_STRING = "TS";
        public const string SCHEMA_CONDITIONAL = "TC";

        //The XMLElements
        public const string FEATURE_ELEMENT_NAME = "F";
        public const string OPTION_ELEMENT_NAME = "O";
        public const string PROPERTY_ELEMENT_NAME = "P";
        public const string VALUE_ELEMENT_NAME = "V";

        //Attributes
        public const string NAME_ATTRIBUTE_NAME = "N";
        public const string UNIQUENAME_ATTRIBUTE_NAME = "UN";
        public const string CHANGEID_ATTRIBUTE_NAME = "CD";
        public const string ENABLED_ATTRIBUTE_NAME = "E";
        public const string DRIVERVER_ATTRIBUTE_NAME = "DV"; 
        public const string DEF_OPTION_ATTRIBUTE_NAME = "DO";
        public const string NAMESPACE_ATTRIBUTE_NAME = "NS";
        public const string ID_ATTRIBUTE_NAME = "ID";
        /// <summary>
        /// Named as elements, yet placed with the attributes; use them by the name they carry.
        /// </summary>
        public const string SWITCH_ELEMENT_NAME = "S";
        public const string CASE_ELEMENT_NAME = "C";
        public const string DISPLAYNAME_NAME = "DN";

        //Attribute for GP Cache Root
        public const string PRINTERCACHE_ROOT_NAME = "TPDC";
        /// <summary>
        /// Names used for the cache root and for the entries directly beneath it.
        /// </summary>
        public const string PRINTERDRIVERCACHE_NAME = "PDC";
        public const string PRINTERCAPABILITIES_NAME = "PC";
        public const string PRINTERNEXTUNIQUE_NAME = "NUN";
        public const string MAX_COPY_COUNT_NAME = "MC";

        //The rules profile
        public const string RULES_PROFILE_NAME = "RP";

        //The Various Property Values.
        public const string DUPLEX_SUPPORT_NAME = "DS";
        public const string COLLATE_SUPPORT_NAME = "CS"; 
        public const string COLOR_SUPPORT_NAME = "CM";
        public const string MEDIA_SIZE_NAME = "MS";
        public const string MAX_EXTENT_WIDTH_NAME = "AW";
        public const string MAX_EXTENT_HEIGHT_NAME = "AH";
        public const string MIN_EXTENT_WIDTH_NAME = "IW";
        public const string MIN_EXTENT_HEIGTH_NAME = "IH";
        public const string ORIENTATION_NAME = "OR";
        public const string PORTRAIT_NAME = "OP";
        public const string LANDSCAPE_NAME = "OL";
        public const string LANDSCAPE_ROTATION_NAME = "LR";
        public const string MEDIASIZE_WIDTH_NAME = "PW";
        public const string MEDIASIZE_HEIGHT_NAME = "PH";
        public const string PRINTABLEAREA_X_NAME = "AX";
        public const string PRINTABLEAREA_Y_NAME = "AY";
        public const string PRINTABLEAREASTART_X_NAME = "SX";
        public const string PRINTABLEAREASTART_Y_NAME = "SY";
        public const string RESOLUTION_X_NAME = "RX";
        public const string RESOLUTION_Y_NAME = "RY";
        public const string MEDIA_TYPE_NAME = "MT";
        public const string INPUT_BIN_NAME = "IB";
        public const string OUTPUT_BIN_NAME = "OB";
        public const string PRINT_QUALITY_NAME = "PQ";

        //a friendly private constructor.
        private GPTPDCSchema() { }      
    }
}
