// Stands in for MvvmCross 5 (not the real library). src/ imports these namespaces without using
// any type from them; a namespace only exists for a consumer if the assembly declares a type in it.

namespace MvvmCross
{
    internal static class NamespaceMarker { }
}

namespace MvvmCross.Core
{
    internal static class NamespaceMarker { }
}

namespace MvvmCross.Platform.Logging
{
    internal static class NamespaceMarker { }
}
