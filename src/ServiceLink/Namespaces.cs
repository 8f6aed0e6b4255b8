// Namespaces that the controllers import and from which they use no type.
namespace ServiceLink.ObjectsParams { }
namespace ServiceLink.Entities.Common { }
namespace ServiceLink.PayfortServiceReference { }
