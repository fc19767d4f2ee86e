/*
 * Reads the filter configuration XML and hands out the DLL path and type name of its action
 * filters, its UI framework filter and its optional printing filter. CreateInstance loads the file
 * once into a static shared instance, and Load caches the action filter nodes and sets the flag
 * the getters check. Action filters are walked with a cursor: ResetActionFilters, then
 * NextActionFilter before each GetActionFilterDetails or GetActionFilterDependency call.
 * GetUIFilterDependency reads the node that GetUIFrameworkDetails caches, so that call has to come
 * first. Every DLL path goes through SysInfo.ResolvePath, and an empty result counts as failure.
 */
using System;
using System.IO;
using System.Xml;

using MIREVO;
using SolviTec;

namespace GPPreviewCode
{
	/// <summary>
	/// GPFilterXMLReader is used for parsing the TalriVo.cfg config file. For loading, reading and navigating through this file. 
	/// 
	/// The sample TalriVo.cfg file is as follows:
	/// <Filters>
	///   <ActionFilters>   
	///       <Filter Path = "DLLPath" Type = "FilterName">
	///             <Dependency>FilterName</Dependency>
	///       </Filter>
	///	  </ActionFilters>
	/// 
	/// <Printing>
	///	  <Filter Path = "DLLPath" Type = "FilterName">
	///	  </Filter>    
	/// </Printing>  
	/// 
	/// <UIFramework>
	///	  <Filter Path = "DLLPath" Type = "FilterName">
	///           <Dependency>XPSProcessor</Dependency>
	///     </Filter>	
	///   </UIFramework>	 
	/// </Filters>	
	/// 
	///  Three different filter sections of this file.
	/// 
	///  1 .ActionFilters: This section can have 1-N filters for action oriented tasks. 
	///					   ActionFilter supports Dependency element, which identifies the dependency of the filter being processed. 
	///					   The value of the element should carry the name identifier of the filter.
	///					
	///  2 .UIFramework:   This filter has to be a single element and is mandatory filter. The filter can have Dependency element
	///					   identifing the dependency of the filter being processed. The value of the element should carry 
	///					   the name identifier of the filter.
	/// 
	///  3 .Printing:	   This filter is optional and is meant for sending the content to the driver. 
	/// 
	/// </summary>			

	public class GPFilterXMLReader
	{
		#region Properties

		/// <summary>
		/// Number of Filter nodes under /Filters/ActionFilters; it stays zero until Load succeeds.
		/// </summary>
		public int		ActionFilterCount
		{
			get 
			{ 
				return _nActionFiltersCount; 
			}
		}

		#endregion Properties

		#region Private Members

		private XmlDocument  _filtersXML			= null;
		private int         _nActionFiltersCount	= 0;
        /// <summary>
        /// Cursor into _filterNodesList. A value of -1 means before the first filter, which the
        /// detail getters reject.
        /// </summary>
        private int         _iFilterIndex           = -1;
        private XmlNodeList  _filterNodesList       = null;
        /// <summary>
        /// Set only by GetUIFrameworkDetails; until then GetUIFilterDependency fails with "UI
        /// Filter not available".
        /// </summary>
        private XmlNode  _filterUIFrameworkXML       = null;
        /// <summary>
        /// True only after the XML has loaded and the action filter list has been built.
        /// </summary>
        private bool        _bInitFlag              = false;
        /// <summary>
        /// Shared instance; it is assigned before Load runs.
        /// </summary>
        private static GPFilterXMLReader _gpFilterXMLReader = null;

		#endregion Private Members

		#region Constructor
		
		/// <summary>
		/// Private, so instances come only through CreateInstance.
		/// </summary>
		private GPFilterXMLReader(){}

		/// <summary>
		/// Returns the shared reader, loading TalriVo.cfg on first use. A failed load leaves the
		/// unloaded instance stored, so later calls return it without retrying and its getters
		/// report that Load was not invoked.
		/// </summary>
		public static GPResult 
		CreateInstance(out GPFilterXMLReader gpFilterXMLReader)
		{
			GPResult gpResult = new GPResult();
            gpFilterXMLReader = null;

            try
            {
                if(null == _gpFilterXMLReader)
                {
                    // An empty resolved path fails before any instance is created, so the static
                    // stays null and the next call tries again.
                    string strFiltersXMLPath = SysInfo.ResolvePath("TalriVo.cfg");
                    if(string.IsNullOrEmpty(strFiltersXMLPath))
                    {
                        gpResult.ErrorCode		= GPResult.E_FAIL;
                        gpResult.ErrorMessage	= "FiltersXML.xml file does not exist";
                        return gpResult;
                    }

                    _gpFilterXMLReader = new GPFilterXMLReader();
			
			        if(GPResult.FAILED(gpResult = _gpFilterXMLReader.Load(strFiltersXMLPath)))
			        { return gpResult; }
                }

                // The out parameter is set only on this path; every failure leaves it null.
                gpFilterXMLReader = _gpFilterXMLReader;
			    gpResult.ErrorCode	= GPResult.S_OK;
            }
            catch(Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateInstance(...) :- " + e.ToString();
            }

			return gpResult;
		}

		private GPResult 
		Load(
			string strFiltersXML)
		{
			GPResult gpResult = new GPResult();

            try
            {
                _filtersXML = new XmlDocument();
                // XmlDocument.Load throws on a missing or malformed file. The catch reports that
                // as E_EXCEPTION, and _bInitFlag stays false.
                _filtersXML.Load(strFiltersXML);

                // Only direct Filter children of /Filters/ActionFilters count, and their document
                // order is the order NextActionFilter walks.
                _filterNodesList = _filtersXML.SelectNodes("/Filters/ActionFilters/Filter");
                _nActionFiltersCount = _filterNodesList.Count;
                _bInitFlag = true;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Create(...) :- " + e.ToString();
            }

			return gpResult;
		}

		#endregion Constructor

        #region Action Filters

        #region Get Next Action Filter.
        /// <summary>
        /// Advances the cursor and returns true while another filter remains. With two filters: -1
        /// to 0 true, 0 to 1 true, then false with the index left at 1. It always returns false
        /// before Load.
        /// </summary>
        public bool
        NextActionFilter()
        {
            bool bSuccess = false;

            if(_bInitFlag)
            {
                if(-1 < (_iFilterIndex + 1) &&
                    (_iFilterIndex + 1) < _nActionFiltersCount)
                {
                    _iFilterIndex++;
                    bSuccess = true;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Rewinds the cursor, so the next NextActionFilter lands on the first filter again.
        /// </summary>
        public void
        ResetActionFilters()
        {
            _iFilterIndex = -1;
        }

        #endregion Get Next Action Filter.

        #region GetActionFilterDetails

        public GPResult 
        GetActionFilterDetails(
			out string strFilterDLL, 
			out string strFilterType)
		{
			GPResult gpResult = new GPResult();
			strFilterDLL = string.Empty;
			strFilterType = string.Empty;

            try
            {
                // The index must have been placed by NextActionFilter; -1 after construction or a
                // reset fails here.
                if(0 > _iFilterIndex ||
                    ActionFilterCount <= _iFilterIndex)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Filter Index";
                    return gpResult;
                }

                // A missing Path or Type attribute makes the indexer return null, and reading
                // Value then throws, which the catch reports as E_EXCEPTION.
                strFilterDLL = _filterNodesList[_iFilterIndex].Attributes["Path"].Value;
                strFilterDLL = SysInfo.ResolvePath(strFilterDLL);
                if(string.IsNullOrEmpty(strFilterDLL))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Action Filter DLL Path";
                    return gpResult;
                }

                strFilterType = _filterNodesList[_iFilterIndex].Attributes["Type"].Value;
                if(string.IsNullOrEmpty(strFilterType))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Action Filter Type";
                    return gpResult;
                }

                gpResult.ErrorCode   = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetActionFilterDetails(...) :- " + e.ToString();
            }

			return gpResult;
		}

        #endregion GetActionFilterDetails

        #region GetActionFilterDependency

        public GPResult
		GetActionFilterDependency(
			out XmlNode xmlDependencyNode)
		{
			GPResult gpResult = new GPResult();
            xmlDependencyNode = null;

            try
            {
                if(0 > _iFilterIndex ||
                    ActionFilterCount <= _iFilterIndex)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Filter Index";
                    return gpResult;
                }

                // Only the first Dependency child is returned; a filter without one gives S_OK
                // with a null node.
                xmlDependencyNode = _filterNodesList[_iFilterIndex].SelectSingleNode("Dependency");
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetActionFilterDependency(...) :- " + e.ToString();
            }

			return gpResult;
		}
        #endregion GetActionFilterDependency

        #endregion Action Filters

        #region GetUIFrameworkDetails
        public GPResult
        GetUIFrameworkDetails(
			out string strFilterDLL, 
			out string strFilterType)
		{
			GPResult gpResult = new GPResult();
			strFilterDLL = string.Empty;
			strFilterType = string.Empty;

            try
            {
                if(false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Load(...) not being invoked";
                    return gpResult;
                }

                // Selected again on every call and cached for GetUIFilterDependency; only the
                // first matching node is used.
                _filterUIFrameworkXML = _filtersXML.SelectSingleNode("/Filters/UIFramework/Filter");
                if(null == _filterUIFrameworkXML)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "UI Filter not available";
                    return gpResult;
                }

                strFilterDLL = _filterUIFrameworkXML.Attributes["Path"].Value;
                strFilterDLL = SysInfo.ResolvePath(strFilterDLL);
                if(string.IsNullOrEmpty(strFilterDLL))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid UI Filter DLL Path";
                    return gpResult;
                }

                strFilterType = _filterUIFrameworkXML.Attributes["Type"].Value;
                if(string.IsNullOrEmpty(strFilterType))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid UI Filter Type";
                    return gpResult;
                }

                gpResult.ErrorCode   = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetUIFrameworkDetails(...) :- " + e.ToString();
            }

			return gpResult;
		}

        #endregion GetUIFrameworkDetails

        #region GetUIFilterDependency

        public GPResult
		GetUIFilterDependency(
			out XmlNode xmlDependencyNode)
		{
			GPResult gpResult = new GPResult();
            xmlDependencyNode = null;

            try
            {
                if(false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Load(...) not being invoked";
                    return gpResult;
                }

                if( null == _filterUIFrameworkXML )
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "UI Filter not available";
                    return gpResult;
                }

                xmlDependencyNode = _filterUIFrameworkXML.SelectSingleNode("Dependency");
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetUIFilterDependency(...) :- " + e.ToString();
            }

			return gpResult;
		}
        #endregion GetUIFilterDependency

        #region Printing Filter

        public GPResult 
        GetPrintingFilterDetails(
			out string strFilterDLL, 
			out string strFilterType)
		{
			GPResult gpResult = new GPResult();
			strFilterDLL = string.Empty;
			strFilterType = string.Empty;

            try
            {
                // Check if Load has been invoked.
                if(false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Load(...) not being invoked";
                    return gpResult;
                }

                // Retrive Printing Filter Node
                XmlNode printingFilterXML = _filtersXML.SelectSingleNode("/Filters/Printing/Filter");
                // The printing filter is optional: a missing node or Path attribute returns
                // S_FALSE with empty strings rather than an error.
                if(null == printingFilterXML)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                XmlAttribute filterPathAttr = printingFilterXML.Attributes["Path"];
                if(null == filterPathAttr)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                strFilterDLL = filterPathAttr.Value;
                strFilterDLL = SysInfo.ResolvePath(strFilterDLL);
                if(string.IsNullOrEmpty(strFilterDLL))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid UI Filter DLL Path";
                    return gpResult;
                }

                // Unlike Path, a missing Type attribute is not treated as optional: reading Value
                // on null throws, and the catch returns E_EXCEPTION.
                strFilterType = printingFilterXML.Attributes["Type"].Value;
                if(string.IsNullOrEmpty(strFilterType))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid UI Filter Type";
                    return gpResult;
                }

                gpResult.ErrorCode   = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPrintingFilterDetails(...) :- " + e.ToString();
            }

			return gpResult;
		}
        #endregion GetPrintingFilterDetails
	}
}
