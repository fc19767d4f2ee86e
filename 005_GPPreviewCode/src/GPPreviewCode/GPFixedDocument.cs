using System.Windows.Documents;          // FixedDocument
using System.Windows.Markup;             // XamlReader, XamlWriter
using System.Globalization;              // CultureInfo, because of exception messages
using System.IO;                         // Stream, Directory, Path, File
using System.Threading;                  // Thread, ThreadPriority
using System.Printing;                   // PrintTicket
using System.Xml;                        // XmlReader, XmlDocument, XmlElement, XmlNodeList

using MIREVO;                             // GPResult, GPError, IGPFixedDocument
using GPUTIL;                            // GPPageUIDStruct, GPPageDecoderEncoder

namespace GPPreviewCode
{
    /// <summary>
    /// Declares no members, so every member that IGPFixedDocument requires is implemented by
    /// GPXPSCommon. Content handling and state all come from that base.
    /// </summary>
    internal class GPFixedDocument : GPXPSCommon, IGPFixedDocument
    {
        #region Constructors

        public GPFixedDocument() : base()
        {
        }

        #endregion Constructors
    }
}
