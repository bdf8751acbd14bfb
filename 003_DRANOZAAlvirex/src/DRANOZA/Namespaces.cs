// Namespaces the files import though they hold no type of their own; one internal marker each
// keeps the imports valid.
namespace DRANOZA.Alvirex.Bus { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.Types { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.Types.Reflection { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.Types.Reflection.Implementatioos { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.Runtime { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.ComponentModel.Alarm { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.DataAnnotations { internal static class NamespaceMarker { } }
namespace DRANOZA.Alvirex.Management { internal static class NamespaceMarker { } }
