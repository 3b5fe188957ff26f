/*
 * Holds application-wide preferences whose constructor fills defaults: Celsius, snap to grid,
 * start with Windows, English, dark skin, medium sensor tiles, mimic animation on and a new
 * MainWindowSettings.
 */
using System;
namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class ClinkSettings
    {
        public ClinkSettings()
        {
            IsInCelcius = true;
            SnapToGrid = true;
            RunAtWindowsStartUp = true;
            Language = ClinkLanguage.English;
            Skin = Skin.Dark;
            // 0xFFFFFF gives white (255,255,255) and 0xFF0000 gives red (255,0,0) through
            // RgbColor's packed-int constructor.
            TextColor = new RgbColor(0xFFFFFF);
            AccentColor = new RgbColor(0xFF0000);
            SensorTileSize = TileSize.Medium;
            EnableMimicAnimation = true;
            MainWindow = new MainWindowSettings();
        }

        public bool IsInCelcius { get; set; }  
      
        public bool SnapToGrid { get; set; }

        public bool RunAtWindowsStartUp { get; set; }

        public ClinkLanguage Language { get; set; }                

        public Skin Skin { get; set; }

        public RgbColor TextColor { get; set; }

        public RgbColor AccentColor { get; set; }

        public TileSize SensorTileSize { get; set; }

        public bool EnableMimicAnimation { get; set; }

        public MainWindowSettings MainWindow { get; set; }
    }
}
