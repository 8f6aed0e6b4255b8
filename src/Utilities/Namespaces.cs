// Namespaces that the controllers import and from which they use no type.
namespace Utilities.Cryptography { }
namespace Utilities.Paging { }
