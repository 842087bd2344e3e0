// Stand-in for the host program's API: namespaces the plug-in imports. A namespace holds a
// marker type here until the stand-in has a real type in it.
namespace BosMon.Configuration { internal static class NamespaceMarker { } }
namespace BosMon.Data.Serialization { internal static class NamespaceMarker { } }
namespace BosMon.Data.Telegrams { internal static class NamespaceMarker { } }
namespace BosMon.Data.Variables { internal static class NamespaceMarker { } }
namespace BosMon.Events { internal static class NamespaceMarker { } }
namespace BosMon.Resources { internal static class NamespaceMarker { } }
namespace BosMon.Settings { internal static class NamespaceMarker { } }
namespace TelegramsEvents { internal static class NamespaceMarker { } }
