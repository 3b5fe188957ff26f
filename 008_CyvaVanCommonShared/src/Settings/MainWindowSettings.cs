/*
 * Serializable window placement and size; a new instance starts at the Default constants, top 10,
 * left 20 and 1024 by 768, until the properties are set.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class MainWindowSettings
    {
        public const double DefaultTop = 10, DefaultLeft = 20, DefaultHeight = 768, DefaultWidth = 1024;

        public MainWindowSettings()
        {
            Top = DefaultTop;
            Left = DefaultLeft;
            Height = DefaultHeight;
            Width = DefaultWidth;
        }

        public double Top { get; set; }

        public double Left { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }
    }
}
