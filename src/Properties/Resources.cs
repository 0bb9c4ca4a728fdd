namespace AdEnoughTray.Properties
{
    using System.Drawing;

    /// <summary>
    /// The resources embedded in the assembly (see AdEnoughTray.csproj).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The tray icon. Resources\AdEnoughLogo.ico is a blank placeholder: the logo's art is missing.
        /// </summary>
        public static Icon AdEnoughLogo
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("AdEnoughTray.Resources.AdEnoughLogo.ico")); }
        }
    }
}
