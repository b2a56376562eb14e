// Stand-in: namespaces of plugins that 002/003 only import (a `using` with nothing used from it):
// PCLStorage (InicioPage, PaseIngreso) and Xamarin.CommunityToolkit.Converters (InicioPage). Each
// needs one type to exist.
namespace PCLStorage { internal static class SoloEspacioDeNombres { } }
namespace Xamarin.CommunityToolkit.Converters { internal static class SoloEspacioDeNombres { } }
