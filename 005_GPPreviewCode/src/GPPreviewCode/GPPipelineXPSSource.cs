/*
 * Reads the XPS package named by the first command-line argument and feeds it into the print
 * pipeline in order: the sequence, then each document, then each of that document's pages, each
 * sent through the queue writer. The host must call InititalizeFilter, which fetches the writer,
 * and SetUIInterface before StartOperation. StartOperation signals the sink filter, opens the
 * package read-only and hands it to ProcessXPS. ProcessXPS merges print tickets down the
 * sequence/document/page levels against the target printer, stores the ticket, DEVMODE, copies and
 * collate values in the shared property bag, and writes each page's fonts, color profiles, images
 * and resource dictionaries to a temp folder. ShutdownFilter only sets a flag that the page loop
 * polls, and the job then ends early with success.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using System.Printing;

using System.Windows.Xps;
using System.Xml;
using System.Windows.Xps.Serialization;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;

using MIREVO;

using SolviTec;

namespace GPPreviewCode
{
    partial class GPPipelineXPSSource : MIREVO.IGPPipelineFilter, MIREVO.IGPEscape
    {
        /// <summary>
        /// Relationship type that links an XPS part to its PrintTicket part; GetPrintTicketURI
        /// filters a part's relationships by this value.
        /// </summary>
        private const string PT_REL_TYPE = "http://schemas.microsoft.com/xps/2005/06/printticket";

        /// <summary>
        /// Set by ShutdownFilter. ProcessXPS checks it before each page to leave both loops, and
        /// afterwards reports S_OK so that a shutdown is not returned as an error.
        /// </summary>
        private bool _bShutdownFilter = false;
        /// <summary>
        /// Obtained from the communicator in InititalizeFilter and null until then, so
        /// StartOperation relies on that call having succeeded.
        /// </summary>
        private IGPQueueWriter _igpQueueWriter;
        private IGPPipelineCommunicator _igpPipelineCommunicator;
        /// <summary>
        /// Set by SetUIInterface. ProcessXPS calls SetTargetPrinter and PrintPipelineStarted on it
        /// before the sequence is sent.
        /// </summary>
        private IGPPresentation _igpPresentation;

        /// <summary>
        /// Stores a clone of the job ticket under "GP JOB PRINTTICKET". It then parses the ticket
        /// XML, reads the private DEVMODE and stores it under "GP DEVMODE PROPERTY". Both keys are
        /// added with Add, so if a key is already in the bag the call throws and E_EXCEPTION is
        /// returned.
        /// </summary>
        private GPResult SetDEVMODEToPropertyBag(PrintTicket printTicket, out GPDevmode gpDevmode)
        {
            var gpResult = new GPResult();
            gpDevmode = null;
            try
            {
                // Save the Print Ticket
                _igpPipelineCommunicator.PropertyBag.Add("GP JOB PRINTTICKET", printTicket.Clone());

                using (MemoryStream ms = printTicket.GetXmlStream())
                {
                    // Set Devmode in the package data
                    var xmlDoc = new XmlDocument();
                    xmlDoc.Load(ms);
                    var pt = new GPPTReader(xmlDoc);

                    // On failure the DEVMODE key is not added, and the reader's own result is
                    // returned unchanged instead of a message built here.
                    if (GPResult.FAILED(gpResult = pt.GetPrivateDEVMODE(out gpDevmode)))
                        return gpResult;

                    _igpPipelineCommunicator.PropertyBag.Add("GP DEVMODE PROPERTY", gpDevmode);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetDEVMODEToPropertyBag(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The array is sized from stream.Length, so the stream must support Length. A single Read
        /// may return fewer bytes than requested, which is why Read is called in a loop.
        /// </summary>
        private static byte[] ReadWholePart(Stream stream)
        {
            // Reads the whole part, calling Read until the buffer is full or the stream ends.
            byte[] bytes = new byte[stream.Length];
            int nRead = 0, nChunk;
            while (nRead < bytes.Length && (nChunk = stream.Read(bytes, nRead, bytes.Length - nRead)) > 0)
                nRead += nChunk;
            return bytes;
        }

        /// <summary>
        /// Copies a font part to path and overwrites any file already there.
        /// </summary>
        private static void SaveFontToDisk(XpsFont xpsFont, string path)
        {
            using (Stream fs1 = xpsFont.GetStream())
            {
                using (FileStream fsWrite = new FileStream(path, FileMode.Create))
                {
                    byte[] bytes = ReadWholePart(fs1);
                    // Check if the file is obfuscaed
                    if (xpsFont.IsObfuscated)
                    {
                        // The part's file name up to the first dot must parse as a GUID. For
                        // example, "<guid>.odttf" gives the GUID text, and "N" formatting turns it
                        // into 32 hex digits with no dashes or braces. A name that is not a GUID
                        // throws, and the exception reaches the catch in ProcessXPS.
                        string strGuid = new Guid(Path.GetFileName(xpsFont.Uri.OriginalString).Split(new char[] { '.' })[0]).ToString("N", CultureInfo.InvariantCulture);
                        byte[] tmpGuid = new byte[16];
                        int i;
                        for (i = 0; i < tmpGuid.Length; i++)
                        {
                            // Each pair of hex digits becomes one byte, so the 16 bytes follow the
                            // textual order of the GUID rather than the mixed-endian layout of
                            // Guid.ToByteArray.
                            tmpGuid[i] = Convert.ToByte(strGuid.Substring(i * 2, 2), 16);
                        }

                        int n2, n3;
                        // XORs the first 32 font bytes with the GUID bytes taken last-to-first,
                        // wrapping around. For example, n2=0 uses tmpGuid[15], n2=15 uses
                        // tmpGuid[0] and n2=16 uses tmpGuid[15] again. Bytes after index 31 are
                        // left unchanged.
                        for (n2 = 0; n2 < 32; n2++)
                        {
                            n3 = tmpGuid.Length - (n2 % tmpGuid.Length) - 1;
                            bytes[n2] = (byte)(bytes[n2] ^ tmpGuid[n3]);
                        }
                    }
                    fsWrite.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Writes the resource part's bytes unchanged to path, replacing any existing file.
        /// </summary>
        private static void SaveToDisk(XpsResource xpsRes, string path)
        {
            using (Stream fs1 = xpsRes.GetStream())
            {
                using (FileStream fsWrite = new FileStream(path, FileMode.Create))
                {
                    byte[] bytes = ReadWholePart(fs1);
                    fsWrite.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Both paths are made absolute first, so ".." segments are resolved before the comparison.
        /// A trailing separator is added to the folder so that "C:\T\ETemp2\x" does not match the
        /// folder "C:\T\ETemp". The prefix test ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder)
        {
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                fullFolder += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the target of the part's first PrintTicket relationship. The result starts at
        /// S_FALSE and becomes S_OK only when a relationship is found, so S_FALSE with a null
        /// uriPrintTicket means the part has no ticket of its own.
        /// </summary>
        private static GPResult GetPrintTicketURI(Uri uriPart, Package xpsPackage, out Uri uriPrintTicket)
        {
            var gpResult = new GPResult(string.Empty, GPResult.S_FALSE);
            uriPrintTicket = null;
            try
            {
                if (null == uriPart)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Part Uri.";
                    return gpResult;
                }

                var package_part = xpsPackage.GetPart(uriPart);
                if (package_part == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Unable to get Package Part.";
                    return gpResult;
                }

                var xpsRels = package_part.GetRelationshipsByType(PT_REL_TYPE);
                // Only the first relationship is used; any later ticket relationships on the same
                // part are ignored.
                foreach (var packagePartRel in xpsRels)
                {
                    uriPrintTicket = packagePartRel.TargetUri;
                    gpResult.ErrorCode = GPResult.S_OK;
                    break;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPrintTicketURI(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Clears and recreates the extraction folder, then resolves the target printer. It next
        /// builds the sequence ticket, records the DEVMODE, copies, collate and duplex settings,
        /// notifies the presentation and queues the sequence. After that it walks each document and
        /// each page. A failure inside the loops breaks out with gpResult holding that failure.
        /// </summary>
        private GPResult ProcessXPS(Package xpsPackage, XpsDocument xpsDoc)
        {
            var gpResult = new GPResult();
            try
            {
                // Extraction root under the temp path. It is published in the property bag and to
                // the XAML parser so later stages resolve page resources against it. That key uses
                // Add, so if it is already present the method throws.
                string strFilePath = string.Format(CultureInfo.InvariantCulture, @"{0}ZalviDor\ETemp\", SysInfo.GetTempPathSH());
                _igpPipelineCommunicator.PropertyBag.Add("GPJOBEXTRACTEDFOLDER", strFilePath);
                GPFPXamlParser.RootPath = strFilePath;

                // Clean up
                if (Directory.Exists(strFilePath))
                    Directory.Delete(strFilePath, true);
                // Deleting the folder first removes files from an earlier job so they cannot be
                // picked up by this one; the folder is then recreated empty.
                Directory.CreateDirectory(strFilePath);

                // Full paths already written during this job, one list per resource kind, so a
                // resource shared by several pages is written only once.
                var lstFonts = new List<string>();
                var lstImages = new List<string>();
                var lstColors = new List<string>();
                var lstReses = new List<string>();

                var strGPPrinterName = string.Empty;
                if (GPResult.FAILED(gpResult = GPPrintHelperCommon.GetZalviDorPrinterName(out strGPPrinterName)))
                    return gpResult;

                PrintQueue pqTargetPrinter = null;
                // The print queue is needed for every ticket merge and validation below.
                if (GPResult.FAILED(gpResult = GPPrintHelperCommon.GetPrintQueueFromPrinterName(strGPPrinterName, out pqTargetPrinter)))
                    return gpResult;

                var fds_reader = xpsDoc.FixedDocumentSequenceReader;
                if (fds_reader == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid FDS Reader";
                    return gpResult;
                }

                Uri uriFDSPrintTicket = null;
                if (GPResult.FAILED(gpResult = GetPrintTicketURI(fds_reader.Uri, xpsPackage, out uriFDSPrintTicket)))
                    return gpResult;

                var igpFDS = _igpPipelineCommunicator.GetNewIGPFixedDocumentSequence();

                // If the sequence has no ticket, the printer's user ticket is used as is.
                // Otherwise the sequence's job-scope ticket is merged over the user ticket and the
                // validated result is kept.
                if (null == uriFDSPrintTicket)
                {
                    igpFDS.PartPrintTicket = pqTargetPrinter.UserPrintTicket;
                }
                else
                {
                    var valResult = pqTargetPrinter.MergeAndValidatePrintTicket
                                                    (pqTargetPrinter.UserPrintTicket, fds_reader.PrintTicket, PrintTicketScope.JobScope);
                    igpFDS.PartPrintTicket = valResult.ValidatedPrintTicket;
                }

                // Set DEVMODE in the packagedata
                GPDevmode gpDevmode = null;
                // The DEVMODE is read from the package's own sequence ticket, not from the merged
                // ticket built above.
                if (GPResult.FAILED(gpResult = SetDEVMODEToPropertyBag(fds_reader.PrintTicket, out gpDevmode)))
                    return gpResult;

                // Copies and collate are written through the indexer when the key exists, so a
                // value already in the bag is replaced rather than causing Add to throw.
                if (_igpPipelineCommunicator.PropertyBag.ContainsKey("GPPBCOPIES"))
                    _igpPipelineCommunicator.PropertyBag["GPPBCOPIES"] = gpDevmode.Devmode.PrintSettings.BasicSettings.usCopies;
                else
                    _igpPipelineCommunicator.PropertyBag.Add("GPPBCOPIES", gpDevmode.Devmode.PrintSettings.BasicSettings.usCopies);

                bool bCollate = false;
                // Both eCollated and eForceCollated count as collated; any other value stores
                // false.
                if ((GPDevmode.ECollate.eCollated == gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate) ||
                    (GPDevmode.ECollate.eForceCollated == gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate))
                    bCollate = true;
                else
                    bCollate = false;

                if (_igpPipelineCommunicator.PropertyBag.ContainsKey("GPPBCOLLATE"))
                    _igpPipelineCommunicator.PropertyBag["GPPBCOLLATE"] = bCollate;
                else
                    _igpPipelineCommunicator.PropertyBag.Add("GPPBCOLLATE", bCollate);

                GPPrinterInfo gpTargetDuplexInfo = null;
                // Looks up duplex information for the DEVMODE's printer through a cache, passing
                // GetPrinterInfo as the source for the lookup.
                if (GPResult.FAILED(gpResult = GPPipelineSource.GetPrinterDuplexInfoCache(gpDevmode.Devmode.Features.Duplex,
                                                                                           gpDevmode.Devmode.PrintSettings.strPrnUniqueName,
                                                                                           GPPrinterCapReader.GetPrinterInfo,
                                                                                           out gpTargetDuplexInfo)))
                    return gpResult;

                // The presentation receives the target printer and the pipeline-started notice
                // before SendFDS queues the sequence.
                if (GPResult.FAILED(gpResult = _igpPresentation.SetTargetPrinter(gpTargetDuplexInfo)))
                    return gpResult;

                if (GPResult.FAILED(gpResult = _igpPresentation.PrintPipelineStarted()))
                    return gpResult;

                if (GPResult.FAILED(gpResult = _igpQueueWriter.SendFDS(igpFDS)))
                    return gpResult;

                // These two values remember the last merged document ticket. Consecutive documents
                // that point to the same ticket part reuse the validated result, and a document
                // that points to the sequence's ticket part reuses the sequence ticket directly.
                var uriFDPrintTicket = uriFDSPrintTicket;
                var valDocResult = igpFDS.PartPrintTicket;

                foreach (IXpsFixedDocumentReader doc1 in fds_reader.FixedDocuments)
                {
                    Uri uriFixedDocPT = null;
                    var igpFD = _igpPipelineCommunicator.GetNewIGPFixedDocument();

                    // A failure here leaves the document loop at once with gpResult set.
                    if (GPResult.FAILED(gpResult = GetPrintTicketURI(doc1.Uri, xpsPackage, out uriFixedDocPT)))
                        break;

                    if (null == uriFixedDocPT)
                    {
                        igpFD.PartPrintTicket = igpFDS.PartPrintTicket;
                    }
                    else
                    {
                        // The merge base is always the sequence ticket. For example, if documents
                        // 1 and 2 both reference ticket T, document 1 triggers a merge and
                        // document 2 reuses that result.
                        if (uriFixedDocPT != uriFDPrintTicket)
                        {
                            uriFDPrintTicket = uriFixedDocPT;
                            var valResult = pqTargetPrinter.MergeAndValidatePrintTicket
                                                            (igpFDS.PartPrintTicket, doc1.PrintTicket, PrintTicketScope.JobScope);
                            igpFD.PartPrintTicket = valResult.ValidatedPrintTicket;
                            valDocResult = igpFD.PartPrintTicket;
                        }
                        else
                            igpFD.PartPrintTicket = valDocResult;
                    }

                    if (GPResult.FAILED(gpResult = _igpQueueWriter.SendFD(igpFD)))
                        break;

                    // The same reuse applies one level down and is reset for each document to that
                    // document's ticket URI and merged ticket.
                    Uri uriFixedPagePT = uriFDPrintTicket;
                    var valPageResult = igpFD.PartPrintTicket;

                    foreach (IXpsFixedPageReader page1 in doc1.FixedPages)
                    {
                        // E_FAIL is set only so the check after this loop leaves the document loop
                        // too; the shutdown check after the loops then turns the result into S_OK.
                        if (_bShutdownFilter)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            break;
                        }

                        string pageString = string.Empty;
                        // ReadOuterXml consumes an element together with its children, so each
                        // top-level element is appended with its full markup.
                        while (page1.XmlReader.Read())
                        {
                            if (page1.XmlReader.NodeType == XmlNodeType.Element)
                            {
                                pageString += page1.XmlReader.ReadOuterXml();
                            }
                        }
                        string rootPath = string.Format(CultureInfo.InvariantCulture, @"{0}ZalviDor\ETemp\", SysInfo.GetTempPathSH());
                        // The page part URI is appended to the extraction root. GetFullPath
                        // resolves "..", so the check below catches a page that would land outside
                        // the root, and the job then ends with E_FAIL.
                        string pagePath = string.Format(CultureInfo.InvariantCulture, @"{0}ZalviDor\ETemp\{1}", SysInfo.GetTempPathSH(), page1.Uri.ToString());
                        pagePath = Path.GetFullPath(pagePath);
                        if (!IsPathInsideFolder(pagePath, rootPath))
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid Fixed Page path.";
                            break;
                        }

                        // Create the dir structure
                        string pageDir = Path.GetDirectoryName(pagePath);
                        if (!Directory.Exists(pageDir))
                            Directory.CreateDirectory(pageDir);
                        // Base folder for resource URIs without a leading "/", which resolve
                        // relative to the page's own folder.
                        string actualFilePath = pageDir + @"\";

                        // Font
                        foreach (var font1 in page1.Fonts)
                        {
                            // A URI starting with "/" resolves from the extraction root, and any
                            // other URI from the page folder. Lowercasing lets URIs that differ
                            // only in case map to one entry in the written-path list. Resources
                            // that resolve outside the root are skipped silently, whereas a page
                            // outside the root fails the job.
                            string fontFile = font1.Uri.OriginalString.ToLowerInvariant();
                            if (fontFile.StartsWith(@"/", StringComparison.OrdinalIgnoreCase))
                            {
                                pagePath = Path.GetFullPath(rootPath + fontFile);
                            }
                            else
                            {
                                pagePath = Path.GetFullPath(actualFilePath + fontFile);
                            }

                            if (!IsPathInsideFolder(pagePath, rootPath))
                                continue;

                            // Create the dir structure
                            pageDir = Path.GetDirectoryName(pagePath);
                            if (!Directory.Exists(pageDir))
                                Directory.CreateDirectory(pageDir);

                            // Save font
                            if (!lstFonts.Contains(pagePath))
                            {
                                lstFonts.Add(pagePath);
                                SaveFontToDisk(font1, pagePath);
                            }
                        }

                        // ColorContext
                        foreach (var cc in page1.ColorContexts)
                        {
                            // Color contexts follow the same path rules and skip-if-outside
                            // behaviour as fonts.
                            string fontFile = cc.Uri.OriginalString.ToLower();
                            if (fontFile.StartsWith(@"/", StringComparison.OrdinalIgnoreCase))
                            {
                                pagePath = Path.GetFullPath(rootPath + fontFile);
                            }
                            else
                            {
                                pagePath = Path.GetFullPath(actualFilePath + fontFile);
                            }
                            if (!IsPathInsideFolder(pagePath, rootPath))
                                continue;

                            // Create the dir structure
                            pageDir = Path.GetDirectoryName(pagePath);
                            if (!Directory.Exists(pageDir))
                                Directory.CreateDirectory(pageDir);

                            if (!lstColors.Contains(pagePath))
                            {
                                lstColors.Add(pagePath);
                                SaveToDisk(cc, pagePath);
                            }
                        }

                        // Image
                        foreach (var img in page1.Images)
                        {
                            // Images are resolved, checked and written once per path in the same
                            // way as fonts.
                            string imageFile = img.Uri.OriginalString.ToLower();
                            if (imageFile.StartsWith(@"/", StringComparison.OrdinalIgnoreCase))
                            {
                                pagePath = Path.GetFullPath(rootPath + imageFile);
                            }
                            else
                            {
                                pagePath = Path.GetFullPath(actualFilePath + imageFile);
                            }

                            if (!IsPathInsideFolder(pagePath, rootPath))
                                continue;

                            // Create the dir structure
                            pageDir = Path.GetDirectoryName(pagePath);
                            if (!Directory.Exists(pageDir))
                                Directory.CreateDirectory(pageDir);

                            if (!lstImages.Contains(pagePath))
                            {
                                lstImages.Add(pagePath);
                                SaveToDisk(img, pagePath);
                            }
                        }

                        // Resource Dictionary
                        foreach (var res in page1.ResourceDictionaries)
                        {
                            string fontFile = res.Uri.OriginalString.ToLower();
                            if (fontFile.StartsWith(@"/", StringComparison.OrdinalIgnoreCase))
                            {
                                pagePath = Path.GetFullPath(rootPath + fontFile);
                            }
                            else
                            {
                                pagePath = Path.GetFullPath(actualFilePath + fontFile);
                            }
                            if (!IsPathInsideFolder(pagePath, rootPath))
                                continue;

                            // Create the dir structure
                            pageDir = Path.GetDirectoryName(pagePath);
                            if (!Directory.Exists(pageDir))
                                Directory.CreateDirectory(pageDir);

                            // Resource dictionaries are saved with a .xaml extension, and the
                            // write-once check uses the renamed path.
                            pagePath = Path.ChangeExtension(pagePath, "xaml");

                            if (!lstReses.Contains(pagePath))
                            {
                                lstReses.Add(pagePath);
                                SaveToDisk(res, pagePath);
                            }
                        }

                        //XPS Paginater Page Process
                        var igpFP = _igpPipelineCommunicator.GetNewIGPFixedPage();
                        Uri uriPagePT = null;

                        // The page's own ticket relationship decides whether a page-level merge is
                        // needed.
                        if (GPResult.FAILED(gpResult = GetPrintTicketURI(page1.Uri, xpsPackage, out uriPagePT)))
                            break;

                        if (null == uriPagePT)
                        {
                            // A page without its own ticket gets null here, not the document
                            // ticket.
                            igpFP.PartPrintTicket = null;
                        }
                        else
                        {
                            // The page merge is based on the document's ticket, and the result is
                            // reused for following pages that point to the same ticket part.
                            if (uriPagePT != uriFixedPagePT)
                            {
                                uriFixedPagePT = uriPagePT;
                                var valResult = pqTargetPrinter.MergeAndValidatePrintTicket
                                                                (igpFD.PartPrintTicket, page1.PrintTicket, PrintTicketScope.JobScope);
                                igpFP.PartPrintTicket = valResult.ValidatedPrintTicket;
                                valPageResult = igpFP.PartPrintTicket;
                            }
                            else
                                igpFP.PartPrintTicket = valPageResult;
                        }

                        // The collected page markup goes to the page object. The parsed page is
                        // then walked by IterateElements before SendFP queues it.
                        if (GPResult.FAILED(gpResult = igpFP.SetFixedPageXAML(pageString)))
                            break;

                        // This path keeps the URI's original casing, unlike the lowercased
                        // resource paths. The cast requires that the communicator returns
                        // GPFixedPage instances.
                        string pagePathActual = Path.GetFullPath(strFilePath + page1.Uri.OriginalString);
                        ((GPFixedPage)igpFP).PagePath = pagePathActual;
                        GPFPFixedPage gpFP = null;
                        if (GPResult.FAILED(gpResult = ((IGPFixedPageExt)igpFP).GetGPFPFixedPage(out gpFP)))
                            break;

                        if (GPResult.FAILED(gpResult = IterateElements(gpFP)))
                            break;

                        if (GPResult.FAILED(gpResult = _igpQueueWriter.SendFP(igpFP)))
                            break;
                    }
                    // A break inside the page loop only leaves that loop; this check carries the
                    // failure out of the document loop as well.
                    if (GPResult.FAILED(gpResult))
                        break;
                }

                // A shutdown counts as success and overrides the E_FAIL set in the page loop.
                if (_bShutdownFilter)
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessXPS(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Gets the escape interface registered as "GPPreviewCode.GPPipelineSink" and sends
        /// PP_STARTPRINT through it. StartOperation calls this before opening the package, so the
        /// sink is signalled before any part is queued. A successful lookup that returns a null
        /// escape is reported as E_FAIL.
        /// </summary>
        private GPResult SetPPInputSyncEvent()
        {
            var gpResult = new GPResult();
            try
            {
                IGPEscape igpEscape = null;
                if (GPResult.FAILED(gpResult = _igpPipelineCommunicator.GetEscape("GPPreviewCode.GPPipelineSink", out igpEscape)))
                    return gpResult;

                if (igpEscape == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Sink Filter not initialized.";
                    return gpResult;
                }

                gpResult = igpEscape.Escape((int)GPEscapeID.PP_STARTPRINT, null);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetPPInputSyncEvent(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        #region IGPPipelineFilter Members

        /// <summary>
        /// Stores the presentation that ProcessXPS later notifies; null is rejected with
        /// E_INVALIDARG.
        /// </summary>
        public GPResult SetUIInterface(IGPPresentation gpPresentation)
        {
            var gpResult = new GPResult();
            try
            {
                if (null == gpPresentation)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid GP Presentation interface";
                    return gpResult;
                }

                _igpPresentation = gpPresentation;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetUIInterface(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Stores the communicator and asks it for the queue writer, returning RequestWriter's
        /// result. If the communicator's Init was not called, this returns E_FAIL but the
        /// communicator field stays set.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator igpPipelineCommunicator)
        {
            var gpResult = new GPResult();
            try
            {
                if (null == igpPipelineCommunicator)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                    return gpResult;
                }

                _igpPipelineCommunicator = igpPipelineCommunicator;
                gpResult = _igpPipelineCommunicator.RequestWriter(out _igpQueueWriter);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The source filter offers no UI elements: the list is null and the result is E_NOTIMPL.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            var gpResult = new GPResult();
            uiElementsList = null;
            //Not applicable
            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// Only raises the flag; ProcessXPS stops at the next page boundary, not immediately.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            var gpResult = new GPResult();
            try
            {
                _bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// With no argument the path stays empty, File.Exists returns false, and the result is a
        /// display error carrying the resource message.
        /// </summary>
        public GPResult StartOperation()
        {
            var gpResult = new GPResult();
            try
            {
                string strGPXPSPath = string.Empty;
                if (GPPreviewCode.App.Arguments.Length > 0)
                    strGPXPSPath = GPPreviewCode.App.Arguments[0];

                if (!File.Exists(strGPXPSPath))
                {
                    gpResult.ErrorCode = GPResult.E_DISPLAYERROR;
                    gpResult.DisplayErrorMessage = GPPreviewCode.Properties.GPStringResource.IDS_MESSAGEBOX_UNABLETOPROCESS;
                    gpResult.ErrorMessage = "Invalid XPS Document Path.";
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult = SetPPInputSyncEvent()))
                    return gpResult;

                // The package is opened read-only, and both the XpsDocument and the package are
                // disposed once ProcessXPS returns.
                using (Package xpsPackage = Package.Open(strGPXPSPath, FileMode.Open, FileAccess.Read))
                {
                    using (XpsDocument doc = new XpsDocument(xpsPackage))
                    {
                        gpResult = ProcessXPS(xpsPackage, doc);
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            return new GPResult { ErrorCode = GPResult.E_NOTIMPL };
        }

        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            return new GPResult { ErrorCode = GPResult.E_NOTIMPL };
        }

        #endregion

        #region GPEscape Members

        /// <summary>
        /// This source exposes no escapes of its own and returns E_NOTIMPL for every ID.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            return new GPResult { ErrorCode = GPResult.E_NOTIMPL };
        }

        #endregion
    }
}
