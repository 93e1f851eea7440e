// Stand-in placeholders for PSDK namespaces that src only imports (TabTale, TabTale.Plugins,
// TabTale.ConfigViaServer): a using needs at least one type in the namespace. Not the real SDK.
namespace TabTale { public static class NamespacePlaceholder { } }
namespace TabTale.Plugins { public static class NamespacePlaceholder { } }
namespace TabTale.ConfigViaServer { public static class NamespacePlaceholder { } }
