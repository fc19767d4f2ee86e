/*
 * Base for page elements that wrap an XML node: Uid is read and written on that node through the
 * parser inherited from GPFPProperties, and the parent given at construction is kept for the
 * element's lifetime.
 */
using System.Xml;

namespace MIREVO
{
	public abstract class GPFPElement : GPFPProperties
	{
		public string Uid
		{
			get
			{
				string result = string.Empty;
				base.GPXamlParser.GetUid(base.GPXmlNode, out result);
				return result;
			}
			set
			{
				base.GPXamlParser.SetUid(base.GPXmlNode, value);
			}
		}

		public abstract GPFPElementType GetElementType();

		public abstract GPResult GetProperties(out GPFPProperties gpFPProperties);

		protected GPFPElement(XmlNode gpXmlNode, GPFPElement gpFPParentElement, GPFPXamlParser gpFPXamlParser) : base(gpXmlNode, gpFPXamlParser)
		{
			this.m_gpFPParentElement = gpFPParentElement;
		}

		public GPResult RemoveUid()
		{
			return base.GPXamlParser.RemoveUid(base.GPXmlNode);
		}

		public GPFPElement GetParent()
		{
			return this.m_gpFPParentElement;
		}

		/// <summary>
		/// Readonly, so GetParent always returns the parent passed to the constructor.
		/// </summary>
		private readonly GPFPElement m_gpFPParentElement;
	}
}
