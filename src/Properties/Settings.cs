/*
 * Keeps the main window's position and size per user through the .NET application settings system.
 * The defaults are 0, 0, 690 wide and 510 high.
 */
using System.Configuration;

namespace ActualizacoesServerSCM.Properties
{
    /// <summary>O lugar e o tamanho da janela principal, guardados por utilizador.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that access to it from different threads is
        /// locked.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Top
        {
            // The indexer returns object, so each getter casts to int. The default values are
            // converted from the text given in DefaultSettingValue.
            get { return (int)this["Top"]; }
            set { this["Top"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Left
        {
            get { return (int)this["Left"]; }
            set { this["Left"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("510")]
        public int Height
        {
            get { return (int)this["Height"]; }
            set { this["Height"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("690")]
        public int Width
        {
            get { return (int)this["Width"]; }
            set { this["Width"] = value; }
        }
    }
}
