// Namespaces that the controllers import and from which they use no type.
namespace Entity.ViewModel { }
namespace Entity.Helper { }
