/*
 * Compile-time constants for build identity, plugin and type naming, logging endpoints and a
 * license module id. Being const, their values are copied into every assembly that reads them, so
 * changing one means rebuilding those assemblies too.
 */
namespace ConfigManager
{
    public static class BuildInfo
    {
        public const string ReleaseVersion = "1.1.0.609331699";

        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-sailplay";

        public const string SourceName = "plugin";
        
        public const int PluginLicenseModuleId = 21016318;

        public const string ElkUrl = "https://elk.vendor.example";
        
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.vendor.example/56";

        public const string PluginName = "SailPlayPlugin";

        public const string SailPlayTypesName = "SailPlay";

        public const string SailPlayDiscountTypesName = "SailPlayDiscount";

        public const string IikoUserPin = "IIKO_USER_PIN";
    }
}
