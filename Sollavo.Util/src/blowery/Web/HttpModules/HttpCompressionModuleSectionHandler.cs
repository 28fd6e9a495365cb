using System.Configuration;
using System.Xml;

namespace blowery.Web.HttpModules
{
	class HttpCompressionModuleSectionHandler : IConfigurationSectionHandler
	{
		// Summary:
		//     Creates a configuration section handler.
		//
		// Parameters:
		//   parent:
		//     Parent object.
		//
		//   configContext:
		//     Configuration context object.
		//
		//   section:
		//     Section XML node.
		//
		// Returns:
		//     The created section handler object.
		object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode configSection)
		{
			// Returns the settings object itself, which the configuration system hands to callers
			// of GetConfig for this section.
			return new HttpCompressionModuleSettings(configSection);
		}
	}
}
