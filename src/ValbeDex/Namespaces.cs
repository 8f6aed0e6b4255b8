// Namespaces that the controllers import and from which they use no type.
namespace ValbeDex.Models.SOAP { }
namespace ValbeDex.Resources { }
namespace ValbeDex.CustomAttribute { }
namespace ValbeDex.RestClient { }
namespace ValbeDex.Common { }
namespace ValbeDex.Helpers.ModelBinders { }
