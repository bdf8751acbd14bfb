using System.Configuration;
using System.Xml;

namespace TraceTool
{
	/// <summary>
	/// It returns the given xml section. It could return a hashtable with another parsing 
	/// of the given section but than the dynamic chanages of the config file wont be effective.
	/// The Reason is that handlers are called just for the first time of the gathering the 
	/// config values not for the subsequent calls. See GetTraceConfig() in WinTrace
	/// </summary>
	public class ConfigSectionHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// Parent and context are ignored and the section node is handed back unparsed, so each
		/// caller parses it on every read.
		/// </summary>
		public object Create(object parent, object configContext, XmlNode section)
		{
			return section;
		}
	}
}
