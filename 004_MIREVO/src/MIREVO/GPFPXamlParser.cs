/*
 * Reads attribute values of fixed-page XAML elements into typed values, and prepares resource
 * dictionaries. Preparing a dictionary means walking its elements, storing each one under its Key
 * attribute in a table, and rewriting its image and colour references into resolved paths or plain
 * sRGB colours. The path overload of SetResourceDictionaryNode resolves and loads an external
 * dictionary file and reuses any table already cached for that path in m_ResourceDictionaries.
 * Otherwise it runs IterateElementsInResourceDict, saves the rewritten XML back to the file and
 * caches the table. The node overload does the same walk for an inline resource node, without
 * loading, saving or caching. Each method catches its exceptions and returns them as E_EXCEPTION
 * in a GPResult.
 */
namespace MIREVO
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Text;
	using System.Xml.Xsl;
	using System.Windows;
	using System.Windows.Documents;
	using System.Windows.Xps.Packaging;
	using System.Windows.Media.Imaging;
	using System.Xml.XPath;
	using System.Xml.Schema;
	using System.Windows.Media;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;	
	/// <summary>
	/// This class is responsible for providing functionality to read and parse FixedDocment.
	/// it can parse FixedDocument depending on the different pages passed to it.
	/// </summary>
	public partial class GPFPXamlParser : GPFPProperties, System.IDisposable
	{
		#region FIELDS REGION
		const string ESCAPE_CHARACTERS = "{}";

		/// <summary>
		/// xmlns path
		/// </summary>
		public const string DEF_XMLNS = "http://schemas.microsoft.com/xps/2005/06";
		#endregion	
		#region PROPERTY REGION		
		/// <summary>
		/// Represents the Start path; all relative paths followed by this or it's ancestors
		/// </summary>
		public static string RootPath
		{
			// Backed by a static field, so a value set once is seen by every parser instance,
			// including the helper parsers created for dictionary files. The ColorConvertedBitmap
			// branch builds its output folder from it, so it must be set before dictionaries
			// holding such images are iterated.
			get	{ return m_strRootPath; }
			set	{ m_strRootPath = value; }
		}
		/// <summary>
		/// Represents the fixed page path
		/// </summary>
		public string PagePath
		{
			// Per-instance page location; the path overload of SetResourceDictionaryNode sets it
			// on its helper parser to the resolved dictionary file path.
			get { return m_strPagePath; }
			set { m_strPagePath = value; }
		}
		#endregion
		#region PUBLIC FUNCTIONS REGION
		/// <summary>
		/// This function is to iterate over the element
		/// </summary>
		/// <param name="xmlNodeList">element list</param>
		/// <param name="iIndex">index of the element</param>
		/// <param name="xmlNode">node location</param>
		/// <returns>GPResult indicating success or failure</returns>
		public GPResult GetNextElement(XmlNodeList xmlNodeList,
										ref int iIndex,
										out XmlNode xmlNode)
		{
			// Starts as success, and only the catch changes the code. Running out of elements is
			// not given a failure code of its own, so callers also check the returned node.
			GPResult gp = new GPResult(string.Empty, GPResult.S_OK);
			// Cleared first so that the out value is null whenever the catch runs.
			xmlNode = null;
			try
			{
				// Skips text, whitespace, comments, declarations and other non-element nodes.
				// Because iIndex is ref, the caller's index is left on the element found rather
				// than past it, so a looping caller must step past it itself.
				while (iIndex < xmlNodeList.Count)
				{
					if (XmlNodeType.Element == xmlNodeList[iIndex].NodeType)
						break;
					iIndex++;
				}

				// If no element is left, iIndex equals Count and the indexer throws; the catch
				// turns that into E_EXCEPTION.
				xmlNode = xmlNodeList[iIndex];
			}
			catch (Exception gpe)
			{
				// Any exception, including a null list, ends here with the exception text appended
				// to the method tag.
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser::GetNextElement(...)" + gpe.ToString();
			}
			return gp;
		}
		/// <summary>
		/// Use this function to get collection and set it's collection node
		/// </summary>
		/// <param name="xmlParentNode">XMLNode value representing node containing resources</param>
		/// <param name="strResPath">the parent element's x:Key information</param>
		/// <returns>
		/// S_OK		  if successful  
		/// E_FAIL		  if node is null or path is empty
		/// S_FALSE		  if there are no resources & note not set
		/// E_EXCEPTION	  if failure
		/// </returns>
		public GPResult SetResourceDictionaryNode(XmlNode xmlParentNode, ref string strResPath)
		{
			// The code is set explicitly on every branch below, so no path returns the
			// constructor's default code except through ResolvePath's own result before it is
			// overwritten.
			GPResult gp = new GPResult();
			try
			{
				if (null == xmlParentNode)
				{
					gp.ErrorCode = GPResult.E_FAIL;
					gp.ErrorMessage = "GPFPXamlParser_SetResourceDictionaryNode---- The CollectionNode is null.";
				}
				else if (string.IsNullOrEmpty(strResPath))
				{
					gp.ErrorCode = GPResult.E_FAIL;
					gp.ErrorMessage = "GPFPXamlParser_SetResourceDictionaryNode---- The RS file path is empty.";
				}
				else
				{
					#region Check if file
					// A second character of ':' marks a drive-qualified path such as C:\x.xaml,
					// which is used as given. Anything else is resolved through ResolvePath with
					// an empty base and given a .xaml extension. A one-character path makes the
					// index throw, which ends in E_EXCEPTION.
					if (':' != strResPath[1])
					{
						// Reslove it;
						StringBuilder strResolvedPath = new StringBuilder();
						StringBuilder strSource = new StringBuilder(strResPath);
						if (GPResult.FAILED(gp = ResolvePath(strSource, string.Empty, out strResolvedPath)))
						{
							// ResolvePath's own code and message are replaced with a generic
							// E_FAIL.
							gp.ErrorCode = GPResult.E_FAIL;
							gp.ErrorMessage = "Resolve failed for RS.";
							goto cleanup;
						}
						string strResolvedResourcePath = strResolvedPath.ToString();
						// Path.ChangeExtension replaces or adds the extension, so
						// "res/colors.dict" becomes "res/colors.xaml" and "res/colors" becomes
						// "res/colors.xaml". Because strResPath is ref, the caller receives this
						// resolved path, and the same string is the cache key.
						strResPath = Path.ChangeExtension(strResolvedResourcePath, "xaml");
					}

					#endregion

					XmlNode dictionaryRootNode = null;
					//check for this path in the managed CLR cache
					ResourceCollection tmpRes;
					// ResourceCollection is a value type (its fields are assigned on a local that
					// was never constructed). tmpRes is therefore a local copy, added to
					// m_ltResources only once its table is set.
					tmpRes.collectionNode = xmlParentNode;
					tmpRes.ResourceHashTable = (Hashtable)m_ResourceDictionaries[strResPath];
					// On a cache hit, the same table object is paired with this new enclosing
					// node, and the file is neither reloaded nor saved again. Every node that
					// names the same path shares one table.
					if (null != tmpRes.ResourceHashTable)
					{
						m_ltResources.Add(tmpRes);
						gp.ErrorCode = GPResult.S_OK;
					}
					else
					{
						//new resource dictionary &cached
						//load the xml document
						XmlDocument xmlDocRs = new XmlDocument();
						// With no resolver, Load does not fetch external DTDs or entities named in
						// the dictionary file.
						xmlDocRs.XmlResolver = null;
						xmlDocRs.Load(strResPath);
						if (xmlDocRs.HasChildNodes)
						{
							int nIndex = 0;
							XmlNode xmlRes = null;
                            // Only the first element child of the document is examined, after any
                            // declaration, comments or whitespace are skipped.
                            if (GPResult.FAILED(gp = GetNextElement(xmlDocRs.ChildNodes, ref nIndex, out xmlRes)))
								goto cleanup;

							if ("ResourceDictionary" == xmlRes.LocalName)
							{
								// Got the node
								dictionaryRootNode = xmlRes;
							}
						}

						// A file whose first element is not a ResourceDictionary yields S_FALSE
						// and adds nothing to the cache or to m_ltResources.
						if (null == dictionaryRootNode)
							gp.ErrorCode = GPResult.S_FALSE;
						else
						{
							// A ResourceDictionary with no children still yields S_OK, but is
							// neither cached nor added, so a later call for the same path loads
							// the file again.
							if (dictionaryRootNode.HasChildNodes)
							{
								tmpRes.ResourceHashTable = new Hashtable();

								//we need to initialize a new GPFPXamlParser to list all the elements & their attributes in Resource Collection
								GPFPXamlParser GPFPLocalXamlParser = new GPFPXamlParser();
								GPFPLocalXamlParser.PagePath = strResPath;
								GPFPResourceCollection collection = new GPFPResourceCollection(dictionaryRootNode, GPFPLocalXamlParser, null);
								// Iteration fills the table and rewrites ImageSource and Color
								// attributes inside xmlDocRs. On failure, the jump skips both the
								// save and the caching, so no partly built table is cached.
								if (GPResult.FAILED(gp = IterateElementsInResourceDict(collection, strResPath, ref tmpRes)))
									goto cleanup;

								//save the document to update xaml with fixups
								xmlDocRs.Save(strResPath);

								//cache the resource dictionary
								m_ResourceDictionaries.Add(strResPath, tmpRes.ResourceHashTable);
								// The table is cached and added only after the save succeeded; a
								// save exception goes to the catch before either step.
								m_ltResources.Add(tmpRes);
							}
							gp.ErrorCode = GPResult.S_OK;
						}
					}

				}
			// Every goto lands here, with gp still holding the code of the step that failed.
			cleanup:
				;


			}
			catch (Exception exp)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_SetResourceDictionaryNode ---- " + exp.ToString();
			}
			return gp;
		}
		/// <summary>
		/// Sets the resource collection for post parsing
		/// </summary>
		/// <param name="xmlParentNode">the parent element node that encloses the top level element and the associated Resources element</param>
		/// <param name="gpFPXamlParser">xamlparser that checsk first for R/S file and then for Fixedpage file - otherwise it needs to worry about pulling the nodes right</param>
		/// <returns>GPResult to indicate success or failure</returns>
		public GPResult SetResourceDictionaryNode(XmlNode xmlParentNode,
										  GPFPXamlParser gpFPXamlParser,
										  XmlNode xmlRSNode)
		{
			// Used for resources already inside the caller's document: nothing is loaded, saved or
			// cached. A null parent or resource node sets only the message, leaving the code as
			// the GPResult constructor set it.
			GPResult gp = new GPResult();
			try
			{
				if (null == xmlParentNode)
				{
					gp.ErrorMessage = "GPFPXamlParser_SetResourceDictionaryNode---- The CollectionNode is null.";
				}
				else if (null == xmlRSNode)
				{
					gp.ErrorMessage = "GPFPXamlParser_SetResourceDictionaryNode---- The xmlRSNode is null.";
				}
				else
				{
					{
						// A resource node without children yields S_OK, with nothing added to
						// m_ltResources.
						if (xmlRSNode.HasChildNodes)
						{
							ResourceCollection resourceCollection;
							resourceCollection.collectionNode = xmlParentNode;
							resourceCollection.ResourceHashTable = new Hashtable();
							GPFPResourceCollection collection = new GPFPResourceCollection(xmlRSNode, gpFPXamlParser, null);
							// An empty dictionary path is passed, so image and colour references
							// are resolved with an empty base, as the path overload does for the
							// file path itself.
							if (GPResult.FAILED(gp = IterateElementsInResourceDict(collection, string.Empty, ref resourceCollection)))
								goto cleanup;
							
							// The struct is copied into the list. Its table reference is shared,
							// so the entries added during iteration are reachable through the
							// stored copy.
							m_ltResources.Add(resourceCollection);
						}
						gp.ErrorCode = GPResult.S_OK;
					}
				}
			cleanup:
				;
			}
			catch (Exception exp)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_SetResourceDictionaryNode ---- " + exp.ToString();
			}
			return gp;
		}
		/// <summary>
		/// Iterate the elements to get relative path
		/// </summary>
		/// <param name="gpFPCollection">A collection object(GPFPElement)</param>
		///<param name="strResPath">path for the resource dictionary that has changed</param>
		///<param name="resourceCollection">ResourceCollection with the Hash of x:key to node</param>
		/// <returns>GPResult</returns>
		GPResult IterateElementsInResourceDict(GPFPElement gpFPCollection, string strResPath, ref ResourceCollection resourceCollection)
		{
			// Walks one level of a resource collection or canvas, and recurses into nested
			// canvases with the same table. Keys from every depth therefore land in one table, and
			// a repeated non-empty key makes Hashtable.Add throw, returning E_EXCEPTION.
			GPResult gp = new GPResult();
			try
			{
				IGPFPIterator gpFPIterator = null;
				GPFPElement	 gpFPElement = null;
				XmlNode xmlNode = null;
				// A canvas is walked through its own iterator. Any other input is cast to
				// GPFPResourceCollection; if getting that iterator fails, the result is reported
				// as S_FALSE rather than as a failure code.
				if (GPFPElementType.GPFPCanvas == gpFPCollection.GetElementType())
				{
					if (GPResult.FAILED(gp = (gpFPCollection as GPFPCanvasElement).GetIterartor(out gpFPIterator)))
						goto cleanup;
				}
				else
				{
					if (GPResult.FAILED(gp = (gpFPCollection as GPFPResourceCollection).GetIterartor(out gpFPIterator)))
					{
						gp.ErrorCode = GPResult.S_FALSE;
						goto cleanup;
					}
				}
				// The iterator signals the end with S_FALSE, which is turned into S_OK before
				// leaving. A failing code ends the loop with that code kept.
				while (!GPResult.FAILED(gp = gpFPIterator.GetNextElement(out gpFPElement)))
				{
					if (GPResult.S_FALSE == gp.ErrorCode)
					{
						gp.ErrorCode = GPResult.S_OK;
						break;
					}

					StringBuilder strxKey = null;

					//maintain a hash for key to node location in ResourceCollection
					if (gpFPElement is GPFPElementDefault)
					{
						GPFPElementDefault elementDefault = gpFPElement as GPFPElementDefault;
						xmlNode = elementDefault.XmlNode;
						strxKey = new StringBuilder();
						for (int j = 0; j < xmlNode.Attributes.Count; j++)
						{
							if ("Key" == xmlNode.Attributes[j].LocalName)
							{
								strxKey.Append(xmlNode.Attributes[j].Value);
								break;
							}
						}
					}
					else
					{
						GPFPProperties properties = null;
						// Path, Canvas and Glyphs elements get their key from their typed
						// properties. A failure reading properties or the key breaks the loop,
						// keeping the failing code.
						if (GPResult.FAILED(gp = gpFPElement.GetProperties(out properties)))
							break;

						if (gpFPElement is GPFPPathElement)
						{
							GPFPPathProperties pathProperties = properties as GPFPPathProperties;
							if (GPResult.FAILED(gp = pathProperties.GetXKey(false, out strxKey)))
								break;
						}
						else if (gpFPElement is GPFPCanvasElement)
						{
							GPFPCanvasProperties canvasProperties = properties as GPFPCanvasProperties;
							if (GPResult.FAILED(gp = canvasProperties.GetXKey(false, out strxKey)))
								break;
						}
						else if (gpFPElement is GPFPGlyphElement)
						{
							GPFPGlyphsProperties glyphsProperties = properties as GPFPGlyphsProperties;
							if (GPResult.FAILED(gp = glyphsProperties.GetXKey(false, out strxKey)))
								break;
						}
					}//end if-else for strxKey initialization
					// Only non-empty keys are stored. Keyless elements are still fixed up below,
					// but cannot be looked up through the table.
					if (0 < strxKey.Length)
					{
						resourceCollection.ResourceHashTable.Add(strxKey.ToString(), gpFPElement);
					}
					//reinit
					strxKey.Length = 0;

					// Only default elements are fixed up here. Image brushes get their paths
					// resolved, solid colour brushes get ContextColor turned into sRGB, and visual
					// brushes get their visual element built and initialized.
					if (gpFPElement is GPFPElementDefault)
					{
						// Extract the relative Path
						GPFPElementDefault elementDefault = gpFPElement as GPFPElementDefault;
						xmlNode = elementDefault.XmlNode;
						switch (gpFPElement.GetElementType())
						{
							case GPFPElementType.GPFPImageBrush:  // Image Brush
                                // Only relative ImageSource values are rewritten; a value whose
                                // second character is ':' is a drive-qualified path and is left
                                // alone. A one-character value makes the index throw, ending in
                                // E_EXCEPTION.
                                if (xmlNode.Attributes != null &&
                                    xmlNode.Attributes["ImageSource"] != null &&
                                    ':' != xmlNode.Attributes["ImageSource"].Value[1])
                                {
                                    if (xmlNode.Attributes["ImageSource"].Value.Contains("{ColorConvertedBitmap"))
                                    {
                                        // Resolution of ColorConvertedBitmap parent for ImageSource
                                        StringBuilder strParentImageSource = null,
                                                strParentImageContext = null,
                                            strParentSource = new StringBuilder();
                                        strParentSource.Append(xmlNode.Attributes["ImageSource"].Value.ToString());
                                        // 21 is the length of "{ColorConvertedBitmap", so the
                                        // value is taken to start with it. Leading spaces are then
                                        // trimmed and the first '}' is removed, so
                                        // "{ColorConvertedBitmap a.wdp b.icc}" becomes "a.wdp
                                        // b.icc".
                                        strParentSource = strParentSource.Remove(0, 21);
                                        while (' ' == strParentSource[0])
                                        {
                                            strParentSource.Remove(0, 1);
                                        }
                                        strParentSource = strParentSource.Remove(strParentSource.ToString().IndexOf('}'), 1);
                                        // The first space splits the image from the profile. The
                                        // context copy keeps the full text and later drops
                                        // everything up to and including that space, while the
                                        // source is cut at it. So "a.wdp b.icc" gives source
                                        // "a.wdp" and context "b.icc". With no space, both keep
                                        // the whole text.
                                        int isecSpacePos = strParentSource.ToString().IndexOf(' ');
                                        strParentImageContext = new StringBuilder();
                                        strParentImageContext.Append(strParentSource);
                                        if (0 <= isecSpacePos)
                                        {
                                            strParentSource.Remove(isecSpacePos,
                                                strParentSource.Length - isecSpacePos);
                                        }
                                        // Both the image and the profile are resolved against the
                                        // dictionary path. A failure in either replaces the code
                                        // with E_FAIL and abandons the rest of the walk.
                                        if (GPResult.FAILED(gp = ResolvePath(strParentSource, strResPath, out strParentImageSource))) // Resolve the RP
                                        {
                                            gp.ErrorCode = GPResult.E_FAIL;
                                            gp.ErrorMessage = "Could not resolve imagebrush";
                                            goto cleanup;
                                        }
                                        if (0 <= isecSpacePos)
                                        {
                                            strParentImageContext.Remove(0, isecSpacePos + 1);
                                        }
                                        if (GPResult.FAILED(gp = ResolvePath(strParentImageContext, strResPath, out strParentImageContext))) // Resolve the RP
                                        {
                                            gp.ErrorCode = GPResult.E_FAIL;
                                            gp.ErrorMessage = "Could not resolve imagebrush";
                                            goto cleanup;
                                        }
                                        strParentSource.Length = 0;
                                        // The local file name joins both base names and keeps the
                                        // image extension, so image "x/a.wdp" with profile
                                        // "y/b.icc" becomes "ab.wdp" inside RootPath\Wdp+icc. Each
                                        // image and profile pair thus gets its own file.
                                        string wdpDir = RootPath + @"\Wdp+icc";
                                        strParentSource.Append(Path.GetFileNameWithoutExtension(strParentImageSource.ToString()));
                                        strParentSource.Append(Path.GetFileNameWithoutExtension(strParentImageContext.ToString()));
                                        strParentSource.Append(Path.GetExtension(strParentImageSource.ToString()));
                                        // Set the new value of source with local path
                                        StringBuilder strLocalImageSource = new StringBuilder();
                                        strLocalImageSource.Append(wdpDir);
                                        strLocalImageSource.Append(@"\");
                                        strLocalImageSource.Append(strParentSource);
                                        // The attribute is switched to the local absolute path
                                        // before the file exists; the file itself is produced just
                                        // below.
                                        xmlNode.Attributes["ImageSource"].Value = strLocalImageSource.ToString();
                                        // save a local copy of the image file with ICC customizations
                                        if (!Directory.Exists(wdpDir))
                                        {
                                            Directory.CreateDirectory(wdpDir);
                                        }
                                        // An existing file is reused as is. Since RootPath is
                                        // shared, the decode and re-encode run only the first time
                                        // a pair is met, even across different dictionaries.
                                        if (!System.IO.File.Exists(strLocalImageSource.ToString())) // CCB Children not created in folder
                                        {
                                            // Every frame of the source image is re-encoded with
                                            // its thumbnail, no metadata, and the resolved profile
                                            // attached as its only colour context. The decoder
                                            // keeps the original pixel format.
                                            WmpBitmapEncoder encoder = new WmpBitmapEncoder();

                                            WmpBitmapDecoder decoder = new WmpBitmapDecoder(
                                                new Uri(strParentImageSource.ToString()),
                                                BitmapCreateOptions.PreservePixelFormat,
                                                BitmapCacheOption.None);
                                            ColorContext actualContext = new ColorContext(new Uri(strParentImageContext.ToString()));
                                            List<ColorContext> clist = new List<ColorContext>();
                                            clist.Add(actualContext);
                                            ReadOnlyCollection<ColorContext> coList = new ReadOnlyCollection<ColorContext>(clist);
                                            foreach (BitmapFrame bitmapFrameCurrent in decoder.Frames)
                                            {
                                                encoder.Frames.Add(BitmapFrame.Create(bitmapFrameCurrent,
                                                    bitmapFrameCurrent.Thumbnail, null, coList));
                                            }
                                            // Save the local copy
                                            Stream stream = new FileStream(wdpDir + @"\" + strParentSource.ToString(), FileMode.OpenOrCreate);
                                            encoder.Save(stream);
                                            stream.Close();
                                        }
                                    }
                                    else
                                    {
                                        StringBuilder strImageSource = null;
                                        StringBuilder strSource = new StringBuilder();
                                        strSource.Append(xmlNode.Attributes["ImageSource"].Value.ToString());
                                        // A plain relative ImageSource is resolved against the
                                        // dictionary path and written back in place.
                                        if (GPResult.FAILED(gp = ResolvePath(strSource, strResPath, out strImageSource))) // Resolve the RP
                                        {
                                            gp.ErrorCode = GPResult.E_FAIL;
                                            gp.ErrorMessage = "Error in resolving image.";
                                            goto cleanup;
                                        }
                                        xmlNode.Attributes["ImageSource"].Value = strImageSource.ToString();
                                        // This continue moves to the next element of the while
                                        // loop, skipping the canvas check below, which an image
                                        // brush would not pass anyway.
                                        continue;
                                    }
                                }
                                break;
							case GPFPElementType.GPFPSolidColorBrush:
                                // Only ContextColor values are converted. Values starting with '#'
                                // are already sRGB and are kept, and other values fall through
                                // untouched.
                                if (xmlNode.Attributes != null &&
                                xmlNode.Attributes["Color"] != null
                                && '#' != xmlNode.Attributes["Color"].Value[0] &&
                                xmlNode.Attributes["Color"].Value.Contains("ContextColor"))
                                {
                                    StringBuilder strColor = new StringBuilder();
                                    StringBuilder strColorValue = new StringBuilder();
                                    strColorValue.Append(xmlNode.Attributes["Color"].Value.ToString());
                                    // 12 is the length of "ContextColor". After leading spaces are
                                    // trimmed, "ContextColor p.icc 1,0.5,0.2,0.1" leaves "p.icc
                                    // 1,0.5,0.2,0.1", and that whole text is passed to ResolvePath
                                    // with the dictionary path.
                                    strColorValue = strColorValue.Remove(0, 12);
                                    while (' ' == strColorValue[0])
                                    {
                                        strColorValue.Remove(0, 1);
                                    }
                                    if (GPResult.FAILED(gp = ResolvePath(strColorValue, strResPath, out strColor))) // Resolve the RP
                                    {
                                        gp.ErrorCode = GPResult.E_FAIL;
                                        gp.ErrorMessage = "Error in resolving color.";
                                        goto cleanup;
                                    }
                                    // The text after the last space is the comma list. Its first
                                    // item is the alpha and the rest are the profile's channel
                                    // values, so "1,0.5,0.2,0.1" gives alpha 1 and components
                                    // {0.5, 0.2, 0.1}. A one-item list leaves profileComponents
                                    // null, and the walk ends with E_FAIL.
                                    string strColorProfileComp = strColor.ToString().Substring(strColor.ToString().LastIndexOf(' ') + 1);
                                    float[] profileComponents = null;
                                    string[] colorProfileComp = strColorProfileComp.Split(new char[] { ',' });
                                    if (1 < colorProfileComp.Length)
                                    {
                                        profileComponents = new float[colorProfileComp.Length - 1];
                                        for (int iProfileComp = 1; iProfileComp < colorProfileComp.Length;
                                            iProfileComp++)
                                        {
                                            double dCompValue = 0d;
                                            if (!double.TryParse(colorProfileComp[iProfileComp],
                                                    System.Globalization.NumberStyles.Any,
                                                    System.Globalization.CultureInfo.InvariantCulture,
                                                    out dCompValue))
                                            {
                                                gp.ErrorCode = GPResult.E_FAIL;
                                                gp.ErrorMessage = "Invalid ContextColor Format.";
                                                break;
                                            }
                                            profileComponents[iProfileComp - 1] = (float)dCompValue;
                                        }
                                    }
                                    if (null == profileComponents)
                                    {
                                        gp.ErrorCode = GPResult.E_FAIL;
                                        gp.ErrorMessage = "Invalid ContextColor.";
                                        goto cleanup;
                                    }
                                    // The text before the last space, which is the resolved
                                    // profile path, becomes the profile Uri passed to
                                    // Color.FromValues.
                                    string cConvertedBitmapChild = strColor.ToString().Substring(0, strColor.ToString().LastIndexOf(' '));
                                    Uri strColorProfile = new Uri(cConvertedBitmapChild);
                                    Color cColor = Color.FromValues(profileComponents, strColorProfile);
                                    // ScA is the 0 to 1 alpha, so "1" sets A to 255. double.Parse
                                    // throws on a malformed first item, which ends in E_EXCEPTION
                                    // rather than E_FAIL.
                                    cColor.ScA = (float)double.Parse(colorProfileComp[0], NumberStyles.Any, CultureInfo.InvariantCulture);
                                    // Keeps the sRGB channels of the profiled colour, with the
                                    // alpha taken from the first item of the list.
                                    Color cDestProfile = Color.FromArgb(cColor.A, cColor.R, cColor.G, cColor.B);
                                    // An sRGB colour built from ARGB formats as #AARRGGBB under
                                    // the invariant culture, and that text replaces the
                                    // ContextColor markup in the attribute.
                                    string strFinalColor = cDestProfile.ToString(CultureInfo.InvariantCulture);
                                    xmlNode.Attributes["Color"].Value = strFinalColor;
                                }
                                break;
							case GPFPElementType.GPFPVisualBrush:
                                GPFPVisualBrushVisualElement vBElement = null;
                                bool bIsVBSetOrigin = false;
                                if (xmlNode.HasChildNodes)
                                {
                                    // Extrcat the proper child.
                                    XmlNode childNode = null;
                                    // GetNextElement moves j onto the next element child, and the
                                    // loop's j++ then steps past it, so each element child is
                                    // tested once.
                                    for (int j = 0; j < xmlNode.ChildNodes.Count; j++)
                                    {
                                        // When no element remains, the helper returns no node and
                                        // the child loop stops.
                                        if (GPResult.FAILED(gp = GetNextElement(xmlNode.ChildNodes, ref j, out childNode)))
                                        {
                                            gp.ErrorCode = GPResult.E_FAIL;
                                            gp.ErrorMessage = "Error in finding visual brush child element.";
                                            break;
                                        }
                                        if (null == childNode)
                                            break;
                                        // Get Visual
                                        if ("VisualBrush.Visual" == childNode.LocalName)
                                        {
                                            bIsVBSetOrigin = true;
                                            vBElement = new GPFPVisualBrushVisualElement(childNode, GPFPXamlParser.GetXamlParser(gpFPCollection), null);
                                            if (GPResult.FAILED(gp = GPFPXamlParser.InvokeInit(vBElement)))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Without a property element, the Visual attribute is used
                                // instead, and the attribute node itself is given to the visual
                                // element.
                                if (!bIsVBSetOrigin && null != xmlNode.Attributes &&
                                    null != xmlNode.Attributes["Visual"])
                                {
                                    vBElement = new GPFPVisualBrushVisualElement(xmlNode.Attributes["Visual"], GPFPXamlParser.GetXamlParser(gpFPCollection), null);
                                    if (GPResult.FAILED(gp = GPFPXamlParser.InvokeInit(vBElement)))
                                    {
                                        goto cleanup;
                                    }
                                    bIsVBSetOrigin = true;
                                }
                                if (!bIsVBSetOrigin)
                                {
                                    // With neither form present, an empty Visual element in the
                                    // XPS namespace is created and appended to a clone of the
                                    // brush, not the brush itself. The document stays unchanged,
                                    // and the later save does not gain this element.
                                    XmlNode vBXmlNode = xmlNode.OwnerDocument.CreateElement("Visual", DEF_XMLNS);
                                    XmlNode xmlNodeClone = xmlNode.Clone();
                                    xmlNodeClone.AppendChild(vBXmlNode);
                                    vBElement = new GPFPVisualBrushVisualElement(vBXmlNode, GPFPXamlParser.GetXamlParser(gpFPCollection), null);
                                    if (GPResult.FAILED(gp = GPFPXamlParser.InvokeInit(vBElement)))
                                    {
                                        goto cleanup;
                                    }

                                }
								break;
							default:
								break;
						}
					}
					// Nested canvases are walked with the same dictionary path and table, so their
					// children are fixed up and keyed exactly like top-level ones. A failure
					// inside breaks this loop with that code.
					if (GPFPElementType.GPFPCanvas == gpFPElement.GetElementType())
					{
						gp = IterateElementsInResourceDict(gpFPElement, strResPath, ref resourceCollection);
						if (GPResult.FAILED(gp))
							break;
					}
				} // end of while
				// A loop left through break with a failing code keeps it; otherwise the result is
				// set to S_OK.
				if (!GPResult.FAILED(gp))
				{
					gp.ErrorCode = GPResult.S_OK;
				}

			cleanup:
				;
			}
			catch (Exception exp)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "ReslovePaths --- Pinelinexpssource(...) :- " + exp.ToString();
			}
			return gp;
		}
		/// <summary>
		/// Read the OriginX attribute of an XML Element.
		/// </summary>
		/// <param name="xmlnodeObj">XamlDocument</param>
		/// <param name="dOriginX">RegValue to get the X attribute</param>
		/// <returns>GPResult to indiacte success or failure</returns>
		public GPResult ReadOriginX(XmlNode xmlnodeObj, out double dOriginX)
		{
			// Accepts only an XmlAttribute whose local name is OriginX, in any namespace. A null
			// node, a non-attribute or another name sets only the message, leaving the code as the
			// GPResult constructor set it.
			GPResult gp = new GPResult();
			dOriginX = 0;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadOriginX---- The XMLElement is null.";
				}
				else
				{
					XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
					if (null == xmlAttribute)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadOriginX---- The XMLElement for \"OriginX\" is not an attribute.";
					}
					else if ("OriginX" != xmlAttribute.LocalName)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadOriginX ---- The attribute is not the originX attribute.";
					}
					else if (!double.TryParse(xmlAttribute.Value,
												System.Globalization.NumberStyles.Any,
												System.Globalization.CultureInfo.InvariantCulture,
												out dOriginX))
					{
						// Reached when TryParse fails, which also resets dOriginX to 0.
						// NumberStyles.Any with the invariant culture accepts forms such as "
						// 1.5e2 " or "1,000".
						gp.ErrorMessage = "GPFPXamlParser_ReadOriginX---- The value of OriginX is not a\""
											+ xmlAttribute.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
											+ "\" is not a valid double value.";
					}
					else
					{
						gp.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadOriginX ---- " + exception.ToString();
			}
			return gp;
		}
		/// <summary>
		/// Read the OriginY attribute of the XMLnode.
		/// </summary>
		/// <param name="xmlnodeObj">X amlDocument</param>
		/// <param name="dOriginY">RegValue to get the Y attribute</param>
		/// <returns>GPResult to indicate success or failure</returns>
		public GPResult ReadOriginY(XmlNode xmlnodeObj, out double dOriginY)
		{
			// Same checks as ReadOriginX, applied to the OriginY attribute. A null or mismatched
			// node sets only the message, and a value that fails to parse leaves 0.
			GPResult gp = new GPResult();
			dOriginY = 0;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadOriginY ---- The XMLNode object is null.";
				}
				else
				{
					XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
					if (null == xmlAttribute)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadOriginY ---- The xmlNode object is not an attribute type.";
					}
					else if ("OriginY" != xmlAttribute.LocalName)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadOriginY ---- The attribue passed is not the OriginY attribute.";
					}
					else if (!double.TryParse(xmlAttribute.Value,
												System.Globalization.NumberStyles.Any,
												System.Globalization.CultureInfo.InvariantCulture,
												out dOriginY))
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadOriginY---- The value of OriginY is not a\""
											+ xmlAttribute.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
											+ "\" is not a valid double value.";
					}
					else
					{
						gp.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadOriginY ---- " + exception.ToString();
			}
			return gp;
		}

        public GPResult ReadBidiLevel(XmlNode xmlnodeObj, out int nBidiLevel)
        {
            // Unlike the origin readers, a null node returns S_FALSE with level 0, so an absent
            // BidiLevel is a separate outcome rather than a message.
            GPResult gp = new GPResult();
            nBidiLevel = 0;
            try
            {
                if (null == xmlnodeObj)
                {
                    gp.ErrorCode = GPResult.S_FALSE;
                    return gp;
                }

                XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
                if (null == xmlAttribute)
                {
                    gp.ErrorMessage = "GPFPXamlParser_ReadBidiLevel ---- The xmlNode object is not an attribute type.";
                }
                else if ("BidiLevel" != xmlAttribute.LocalName)
                {
                    gp.ErrorMessage = "GPFPXamlParser_ReadBidiLevel ---- The attribue passed is not the BiDiLevel attribute.";
                }
                else if (!int.TryParse(xmlAttribute.Value,
                                            System.Globalization.NumberStyles.Any,
                                            System.Globalization.CultureInfo.InvariantCulture,
                                            out nBidiLevel))
                {
                    // int.TryParse with NumberStyles.Any accepts a decimal point only when the
                    // fraction is zero, so "1.0" gives 1 while "1.5" fails and leaves 0.
                    gp.ErrorMessage = "GPFPXamlParser_ReadBidiLevel---- The value of BiDiLevel is not a\""
                                        + xmlAttribute.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                        + "\" is not a valid double value.";
                }
                else
                {
                    gp.ErrorCode = GPResult.S_OK;
                }
                
            }
            catch (Exception exception)
            {
                gp.ErrorCode = GPResult.E_EXCEPTION;
                gp.ErrorMessage = "GPFPXamlParser_ReadBidiLevel ---- " + exception.ToString();
            }
            return gp;
        }
        public GPResult ReadCaretStops(XmlNode xmlnodeObj, out string nCaretStops)
        {
            // Hands back the CaretStops text as it stands, without parsing it. A null node gives
            // S_FALSE and a null string.
            GPResult gp = new GPResult();
            nCaretStops = null;
            try
            {
                if (null == xmlnodeObj)
                {
                    gp.ErrorCode = GPResult.S_FALSE;
                    return gp;
                }

                XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
                if (null == xmlAttribute)
                {
                    gp.ErrorMessage = "GPFPXamlParser_ReadCaretStops ---- The xmlNode object is not an attribute type.";
                }
                else if ("CaretStops" != xmlAttribute.LocalName)
                {
                    gp.ErrorMessage = "GPFPXamlParser_ReadCaretStops ---- The attribue passed is not the CaretStops attribute.";
                }
                else
                {
                    nCaretStops = xmlAttribute.Value;
                    gp.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exception)
            {
                gp.ErrorCode = GPResult.E_EXCEPTION;
                gp.ErrorMessage = "GPFPXamlParser_ReadCaretStops ---- " + exception.ToString();
            }
            return gp;
        }
        public GPResult ReadIndices(XmlNode xmlnodeObj, out string strIndices)
        {
            // Like ReadCaretStops, returns the raw Indices text unparsed. A null node gives
            // S_FALSE and a null string.
            GPResult gp = new GPResult();
            strIndices = null;
            try
            {
                if (null == xmlnodeObj)
                {
                    gp.ErrorCode = GPResult.S_FALSE;
                    return gp;
                }
                XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
                if (null == xmlAttribute)
                {
                    gp.ErrorMessage = "GPFPXamlParser_ReadIndices ---- The xmlNode object is not an attribute type.";
                }
                else if ("Indices" != xmlAttribute.LocalName)
                {
                    gp.ErrorMessage = "GPFPXamlParser_ReadIndices ---- The attribute passed is not the Indices attribute.";
                }
                else
                {
                    strIndices = xmlAttribute.Value;
                    gp.ErrorCode = GPResult.S_OK;
                }
                
            }
            catch (Exception exception)
            {
                gp.ErrorCode = GPResult.E_EXCEPTION;
                gp.ErrorMessage = "GPFPXamlParser_ReadIndices ---- " + exception.ToString();
            }
            return gp;
        }

		public GPResult ReadFontUri(XmlNode xmlnodeObj, out string strFontUri)
		{
			// Unlike the readers that return S_FALSE for a null node, a missing FontUri only sets
			// the message and leaves the output null.
			GPResult gp = new GPResult();
			strFontUri = null;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadFontUri ---- The XMLNode object is null.";
				}
				else
				{
					XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
					if (null == xmlAttribute)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadFontUri ---- The xmlNode object is not an attribute type.";
					}
					else if ("FontUri" != xmlAttribute.LocalName)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadFontUri ---- The attribue passed is not the FontUri attribute.";
					}
					else
					{
						strFontUri = xmlAttribute.Value;
						gp.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadFontUri ---- " + exception.ToString();
			}
			return gp;
		}
		public GPResult ReadFontSize(XmlNode xmlnodeObj, out double dFontSize)
		{
			// Matches the attribute named FontRenderingEmSize, not one named FontSize. Null or
			// mismatched nodes set only the message, and a value that fails to parse leaves 0.
			GPResult gp = new GPResult();
			dFontSize = 0d;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadFontSize ---- The XMLNode object is null.";
				}
				else
				{
					XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
					if (null == xmlAttribute)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadFontSize ---- The xmlNode object is not an attribute type.";
					}
					else if ("FontRenderingEmSize" != xmlAttribute.LocalName)
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadFontSize ---- The attribute passed is not the FontSize attribute.";
					}
					else if (!double.TryParse(xmlAttribute.Value,
												System.Globalization.NumberStyles.Any,
												System.Globalization.CultureInfo.InvariantCulture,
												out dFontSize))
					{
						gp.ErrorMessage = "GPFPXamlParser_ReadFontSize---- The value of FontSize is not a\""
											+ xmlAttribute.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
											+ "\" is not a valid double value.";
					}
					else
					{
						gp.ErrorCode = GPResult.S_OK;
					}
				}
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadFontSize ---- " + exception.ToString();
			}
			return gp;
		}
		public GPResult ReadSlideways(XmlNode xmlnodeObj, out bool bIsSlideWays)
		{
			// Matches the attribute named IsSideways. bool.TryParse accepts "True" or "false" in
			// any letter case with surrounding spaces, but not "1" or "0". A null node gives
			// S_FALSE and false.
			GPResult gp = new GPResult();
            bIsSlideWays = false;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorCode = GPResult.S_FALSE;
					goto cleanup;
				}
				XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
				if (null == xmlAttribute)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadSlideways ---- The xmlNode object is not an attribute type.";
				}
				else if ("IsSideways" != xmlAttribute.LocalName)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadSlideways ---- The attribute passed is not the IsSideWays attribute.";
				}
				else if (!bool.TryParse(xmlAttribute.Value, out bIsSlideWays))
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadSlideways---- The value of IsSideWays is not a\""
										+ xmlAttribute.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
										+ "\" is not a valid bool value.";
				}
				else
				{
					gp.ErrorCode = GPResult.S_OK;
				}

			cleanup:
				;
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadSlideways ---- " + exception.ToString();
			}
			return gp;
		}
		public GPResult ReadUnicodeString(XmlNode xmlnodeObj, out string strUnicodeString)
		{
			// An absent UnicodeString counts as success: a null node returns S_OK with a null
			// string, not the S_FALSE used by the other optional readers.
			GPResult gp = new GPResult();
			strUnicodeString = null;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorCode = GPResult.S_OK;
					goto cleanup;
				}
				XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
				if (null == xmlAttribute)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadUnicodeString ---- The xmlNode object is not an attribute type.";
				}
				else if ("UnicodeString" != xmlAttribute.LocalName)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadUnicodeString ---- The attribute passed is not the UnicodeString attribute.";
				}
				else
				{
					strUnicodeString = xmlAttribute.Value;
					gp.ErrorCode = GPResult.S_OK;
				}

			cleanup:
				;
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadUnicodeString ---- " + exception.ToString();
			}
			return gp;
		}

		public GPResult ReadOpacity(XmlNode xmlnodeObj, out double dOpacity)
		{
			GPResult gp = new GPResult();
			// The default of 1 is kept when the node is null (S_FALSE). A value that fails to
			// parse leaves 0 instead, because TryParse resets its output on failure.
			dOpacity = 1;
			try
			{
				if (null == xmlnodeObj)
				{
					gp.ErrorCode = GPResult.S_FALSE;
					goto cleanup;
				}
				XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
				if (null == xmlAttribute)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadOpacity ---- The xmlNode object is not an attribute type.";
				}
				else if ("Opacity" != xmlAttribute.LocalName)
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadOpacity ---- The attribute passed is not the Opacity attribute.";
				}
				else if (!double.TryParse(xmlAttribute.Value,
											NumberStyles.Any,
											CultureInfo.InvariantCulture,
											out dOpacity))
				{
					gp.ErrorMessage = "GPFPXamlParser_ReadOpacity---- The value of FontSize is not a\""
										+ xmlAttribute.Value.ToString(CultureInfo.InvariantCulture)
										+ "\" is not a valid double value.";
				}
				else
				{
					gp.ErrorCode = GPResult.S_OK;
				}

			cleanup:
				;
			}
			catch (Exception exception)
			{
				gp.ErrorCode = GPResult.E_EXCEPTION;
				gp.ErrorMessage = "GPFPXamlParser_ReadOpacity ---- " + exception.ToString();
			}
			return gp;
		}
		#endregion
	}
}
