using System.Windows.Documents;          // FixedDocumentSequence, FixedDocument
using System.Windows.Markup;             // XamlReader, XamlWriter
using System.Globalization;              // CultureInfo, because of exception messages
using System.IO;                         // Stream, Directory, Path, File
using System.Threading;                  // Thread, ThreadPriority
using System.Printing;                   // PrintTicket
using System.Xml;                        // XmlReader, XmlDocument, XmlElement, XmlNodeList

using MIREVO;                             // GPResult, GPError, IGPFixedDocumentSequence
using GPUTIL;                            // GPPageUIDStruct, GPPageDecoderEncoder

namespace GPPreviewCode
{
    /// <summary>
    /// Declares no members, so every member that IGPFixedDocumentSequence requires is implemented
    /// by GPXPSCommon. This type adds only the interface identity to that base.
    /// </summary>
    internal class GPFixedDocumentSequence : GPXPSCommon, IGPFixedDocumentSequence
    {
        #region Constructors

        public GPFixedDocumentSequence() : base()
        {
        }

        #endregion Constructors
    }
}
