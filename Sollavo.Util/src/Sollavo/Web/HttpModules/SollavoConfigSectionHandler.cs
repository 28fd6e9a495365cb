using System.Configuration;
using System.Xml;

namespace Sollavo.Web.HttpModules
{
	class SollavoConfigSectionHandler : IConfigurationSectionHandler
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
			// This must be the handler registered for sollavo.web/httpCompressionModule, since
			// GetInstance casts its result to SollavoCompressionModuleSettings.
			return new SollavoCompressionModuleSettings(configSection);
		}
	}
}
