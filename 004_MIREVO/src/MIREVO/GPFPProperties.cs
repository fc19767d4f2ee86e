/*
 * Base for objects bound to an XML node and a parser. The two-argument constructor binds them at
 * once. The parameterless one leaves both null, so an instance made through new() can be bound
 * later with SetXmlNode and SetXamlParser, after which InvokeInit runs the virtual Init.
 */
using System;
using System.Xml;

namespace MIREVO
{
	public abstract class GPFPProperties
	{
		protected XmlNode GPXmlNode
		{
			get
			{
				return this.m_gpXmlNode;
			}
			set
			{
				this.m_gpXmlNode = value;
			}
		}

		protected GPFPXamlParser GPXamlParser
		{
			get
			{
				return this.m_gpFPXamlParser;
			}
			set
			{
				this.m_gpFPXamlParser = value;
			}
		}

		protected GPFPProperties(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
		{
			this.m_gpXmlNode = gpXmlNode;
			this.m_gpFPXamlParser = gpFPXamlParser;
		}

		protected GPFPProperties()
		{
			this.m_gpXmlNode = null;
			this.m_gpFPXamlParser = null;
		}

		/// <summary>
		/// By default this returns S_OK with an empty message; subclasses override it to do their
		/// own setup.
		/// </summary>
		protected virtual GPResult Init()
		{
			return new GPResult(string.Empty, GPResult.S_OK);
		}

		/// <summary>
		/// These static helpers take the target as an argument so that derived classes can reach
		/// the protected members of another instance; a null target makes the getters return null
		/// and the setters do nothing.
		/// </summary>
		protected static XmlNode GetXmlNode(GPFPProperties gpFPProperties)
		{
			XmlNode xmlNode = null;
			if (gpFPProperties != null)
			{
				xmlNode = gpFPProperties.GPXmlNode;
			}
			return xmlNode;
		}

		protected static void SetXmlNode(GPFPProperties gpFPProperties, XmlNode gpXmlNode)
		{
			if (gpFPProperties != null)
			{
				gpFPProperties.GPXmlNode = gpXmlNode;
			}
		}

		protected static GPFPXamlParser GetXamlParser(GPFPProperties gpFPProperties)
		{
			GPFPXamlParser result = null;
			if (gpFPProperties != null)
			{
				result = gpFPProperties.GPXamlParser;
			}
			return result;
		}

		protected static void SetXamlParser(GPFPProperties gpFPProperties, GPFPXamlParser gpFPXamlParser)
		{
			if (gpFPProperties != null)
			{
				gpFPProperties.GPXamlParser = gpFPXamlParser;
			}
		}

		/// <summary>
		/// A null target gives E_FAIL with a message, and an exception thrown by Init gives
		/// E_EXCEPTION; otherwise Init's own result is returned unchanged.
		/// </summary>
		protected static GPResult InvokeInit(GPFPProperties gpFPProperties)
		{
			GPResult gpresult = new GPResult();
			try
			{
				if (gpFPProperties == null)
				{
					gpresult.ErrorCode = GPResult.E_FAIL;
					gpresult.ErrorMessage = "Invalid Properties object.";
				}
				else
				{
					gpresult = gpFPProperties.Init();
				}
			}
			catch (Exception ex)
			{
				gpresult.ErrorCode = GPResult.E_EXCEPTION;
				gpresult.ErrorMessage = "InvokeInit(...) :- " + ex.ToString();
			}
			return gpresult;
		}

		private XmlNode m_gpXmlNode;

		private GPFPXamlParser m_gpFPXamlParser;
	}
}
