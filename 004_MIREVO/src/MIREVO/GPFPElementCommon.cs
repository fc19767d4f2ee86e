/*
 * An element whose properties object of type T is created on the first GetProperties call, bound
 * to the same XML node and parser as the element, initialised through InvokeInit and then cached.
 * GetElementType maps T to a GPFPElementType.
 */
using System;
using System.Xml;

namespace MIREVO
{
	public class GPFPElementCommon<T> : GPFPElement where T : GPFPProperties, new()
	{
		public override GPResult GetProperties(out GPFPProperties gpFPProperties)
		{
			GPResult gpresult = new GPResult();
			gpFPProperties = null;
			try
			{
				// Only the first successful call creates and initialises the object; later calls
				// return the same cached instance without running Init again.
				if (this.m_gpFPProperties == null)
				{
					this.m_gpFPProperties = Activator.CreateInstance<T>();
					// The static helpers are used because T is not derived from this class, so C#
					// does not allow its protected members to be reached directly from here.
					GPFPProperties.SetXmlNode(this.m_gpFPProperties, base.GPXmlNode);
					GPFPProperties.SetXamlParser(this.m_gpFPProperties, base.GPXamlParser);
					// When Init fails, the cache is cleared so the next call tries again, and the
					// output stays null.
					if (GPResult.FAILED(gpresult = GPFPProperties.InvokeInit(this.m_gpFPProperties)))
					{
						this.m_gpFPProperties = default(T);
						return gpresult;
					}
				}
				gpFPProperties = this.m_gpFPProperties;
				gpresult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpresult.ErrorCode = GPResult.E_EXCEPTION;
				gpresult.ErrorMessage = "GetProperties(...) :- " + ex.ToString();
			}
			return gpresult;
		}

		public override GPFPElementType GetElementType()
		{
			GPFPElementType result = GPFPElementType.None;
			Type typeFromHandle = typeof(T);
			// The type match is exact, so a subclass of any of these property types, or any other
			// T, gives None.
			if (typeof(GPFPFixedPageProperties) == typeFromHandle)
			{
				result = GPFPElementType.GPFPFixedPage;
			}
			else if (typeof(GPFPCanvasProperties) == typeFromHandle)
			{
				result = GPFPElementType.GPFPCanvas;
			}
			else if (typeof(GPFPPathProperties) == typeFromHandle)
			{
				result = GPFPElementType.GPFPPath;
			}
			else if (typeof(GPFPGlyphsProperties) == typeFromHandle)
			{
				result = GPFPElementType.GPFPGlyph;
			}
			else if (typeof(GPFPVisualBrushProperties) == typeFromHandle)
			{
				result = GPFPElementType.GPFPVisualBrush;
			}
			return result;
		}

		protected GPFPElementCommon(XmlNode gpXmlNode, GPFPElement gpFPParentElement, GPFPXamlParser gpFPXamlParser) : base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
		{
		}

		private T m_gpFPProperties = default(T);
	}
}
