using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    /// <summary>
    /// A DRAM RGB Pro LED Geometry point to store the segments.
    /// </summary>
    public class DramRgbProLedGeometryPoint
    {
        #region Properties

        /// <summary>
        /// The X value of a point.
        /// </summary>
        [JsonProperty("x")]
        public int X { get; set; }

        /// <summary>
        /// The y value of a point.
        /// </summary>
        [JsonProperty("y")]
        public int Y { get; set; }

        #endregion
    }

    /// <summary>
    /// Defines a structure that will represent a single index in
    /// the "Geometry" structure in hardware.  This way we can build
    /// a custom geometry in software to determine how to light up the
    /// geometry.
    /// </summary>
    [Serializable]
    public class DramRgbProLedGeometry
    {
        #region Constructors

        /// <summary>
        /// Starts with an empty point list so serialisation and callers never see null.
        /// </summary>
        public DramRgbProLedGeometry()
        {
            // Points stays empty until the caller adds entries; ModeOption decides how many of
            // them are used.
            Points = new List<DramRgbProLedGeometryPoint>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The index in the Geometry structure to begin the fade
        /// from.  This is a (0-15) value.  The full Geometry structure
        /// should be built for optimal results.
        /// </summary>
        [JsonProperty("index")]
        public int Index { get; set; }

        /// <summary>
        /// The mode option is used in differing manners depending on the
        /// SubType option we choose.  For example, the actual subtype will
        /// tell us how many points we actually living in with a mapping structure.
        /// </summary>
        [JsonProperty("mode-option")]
        public int ModeOption { get; set; }

        /// <summary>
        /// The top left coordinate X value for the rectangle to light up.
        /// </summary>
        [JsonProperty("top-left-x")]
        public int TopLeftX { get; set; }

        /// <summary>
        /// The top left coordinate Y value for the rectangle to light up.
        /// </summary>
        [JsonProperty("top-left-y")]
        public int TopLeftY { get; set; }

        /// <summary>
        /// The bottom right coordinate X value for the rectangle to light up.
        /// </summary>
        [JsonProperty("bottom-right-x")]
        public int BottomRightX { get; set; }

        /// <summary>
        /// The bottom right coordinate Y value for the rectangle to light up.
        /// </summary>
        [JsonProperty("bottom-right-y")]
        public int BottomRightY { get; set; }

        /// <summary>
        /// A list of points to light to make up a rectangle.  For example, if we are
        /// in Mode E, then these would be mapped V1 (B), V2 (H / G*, see note), V3 (A),
        /// V4 (C), V5 (D), V6 (E), and V7 (F).
        /// --------------------------------------------------------------------------
        /// Note 1: G is a special case, we actually use a different Geometry index when
        ///           we want to update G vs. the other values.  In this case if G is
        ///           defined we must use a mode that only affects G.
        /// </summary>
        [JsonProperty("points")]
        public List<DramRgbProLedGeometryPoint> Points { get; set; }

        #endregion
    }
}
