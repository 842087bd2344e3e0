// Stand-in for the host program's API: namespaces the plug-in imports. A namespace holds a
// marker type here until the stand-in has a real type in it.
namespace BosMon.Data.Pipe { internal static class NamespaceMarker { } }
namespace DemodWaveBML.Data { internal static class NamespaceMarker { } }
namespace BosMon.Configuration { internal static class NamespaceMarker { } }
namespace BosMon.Converter { internal static class NamespaceMarker { } }
namespace BosMon.Data.Prefs { internal static class NamespaceMarker { } }
namespace BosMon.Data.Settings { internal static class NamespaceMarker { } }
namespace BosMon.Events { internal static class NamespaceMarker { } }
namespace BosMon.Layout { internal static class NamespaceMarker { } }
namespace BosMon.Resources { internal static class NamespaceMarker { } }
namespace BosMon.Settings { internal static class NamespaceMarker { } }
namespace DemodWaveBML { internal static class NamespaceMarker { } }
namespace TelegramFilter { internal static class NamespaceMarker { } }
namespace TelegramsEvents.Speech { internal static class NamespaceMarker { } }
namespace BosMon.Net { internal static class NamespaceMarker { } }
namespace BosMon.ResponseManager { internal static class NamespaceMarker { } }
namespace BosMon.Web { internal static class NamespaceMarker { } }
namespace HttpServer.Components.BosMon { internal static class NamespaceMarker { } }
namespace HttpServer.HttpPages { internal static class NamespaceMarker { } }
namespace Unosquare.Labs.EmbedIO { internal static class NamespaceMarker { } }
namespace Unosquare.Labs.EmbedIO.Modules { internal static class NamespaceMarker { } }
