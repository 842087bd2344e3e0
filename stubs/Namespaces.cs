// Stand-in for the host program's API: namespaces the plug-in imports. A namespace holds a
// marker type here until the stand-in has a real type in it.
namespace BosMon.Data.Telegrams { internal static class NamespaceMarker { } }
namespace BosMon.Data.Variables { internal static class NamespaceMarker { } }
namespace BosMon.Events { internal static class NamespaceMarker { } }
namespace BosMon.Settings { internal static class NamespaceMarker { } }
namespace TelegramsEvents { internal static class NamespaceMarker { } }
namespace BosMon.Net { internal static class NamespaceMarker { } }
namespace BosMon.ResponseManager { internal static class NamespaceMarker { } }
namespace BosMon.Web { internal static class NamespaceMarker { } }
namespace HttpServer.Components.BosMon { internal static class NamespaceMarker { } }
namespace HttpServer.HttpPages { internal static class NamespaceMarker { } }
namespace Unosquare.Labs.EmbedIO { internal static class NamespaceMarker { } }
namespace Unosquare.Labs.EmbedIO.Modules { internal static class NamespaceMarker { } }
