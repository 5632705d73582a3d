namespace welbeTra.Core.Settings
{
    public static class SettingUriData
    {
        /// <summary>
        /// The trailing slash matters: derived addresses append a path directly. The platform may
        /// point these at another server.
        /// </summary>
        public static string BaseUri { get; set; } = "https://api.server.example/";
        public static string BaseWsUri { get; set; } = "wss://api.server.example/";
        public static string GoogleMapsUri { get; set; } = "https://maps.googleapis.com/";
        public static string UpdateUri => "https://downloads.server.example/app/production/update.xml";

        public static string SecureHeader => "Authorization";
        public static string PlatformHeader => "Platform";
        public static string DeviceIdHeader => "Device-id";

        public static string WebSocketUri => $"{BaseWsUri}ws_aldalin";
        public static string PrivateRestUri => $"{BaseUri}aldalin";
        /// <summary>
        /// Public and private REST addresses currently resolve to the same endpoint.
        /// </summary>
        public static string PublicRestUri => $"{BaseUri}aldalin";
    }
}
