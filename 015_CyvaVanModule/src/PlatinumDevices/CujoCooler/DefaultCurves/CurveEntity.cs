/*
 * Holds one curve of a given type as two byte arrays, Temps and Powers, where the same index in
 * each forms one point. The property setters accept only arrays of exactly DefaultPointsCount
 * entries and throw ArgumentException otherwise. CurveFileReader fills entities through these
 * setters, while the constructors store arrays directly.
 */
using System;
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    /// <summary>
    /// Single curve
    /// </summary>
    internal class CurveEntity
    {
        #region Public interface
        /// <summary>
        /// Seven points per curve. ParseCurve in the reader checks parsed text against this same
        /// count, and the setters check assigned arrays against it.
        /// </summary>
        public const int DefaultPointsCount = 7;

        /// <summary>
        /// Curve type
        /// </summary>
        public CurveType Type { get; private set; }

        private byte[] temps;

        /// <summary>
        /// Temps
        /// </summary>
        public byte[] Temps
        {
            get
            {
                return temps;
            }
            set
            {
                // A null value, or an array of any other length, is rejected.
                if (value == null || value.Length != DefaultPointsCount)
                {
                    throw new ArgumentException();
                }

                temps = value;
            }
        }

        private byte[] powers;

        /// <summary>
        /// Powers
        /// </summary>
        public byte[] Powers
        {
            get
            {
                return powers;
            }
            set
            {
                if (value == null || value.Length != DefaultPointsCount)
                {
                    throw new ArgumentException();
                }

                powers = value;
            }
        }
        #endregion

        #region Constructors

        public CurveEntity(CurveType type)
        {
            Type = type;
        }

        /// <summary>
        /// Assigns the backing fields, so the setters' length and null check does not run here.
        /// CurveFileController.Save passes the arrays from FanCurveSettings this way.
        /// </summary>
        public CurveEntity(CurveType type, byte[] temps, byte[] powers)
            : this(type)
        {
            this.temps = temps;
            this.powers = powers;
        }

        /// <summary>
        /// Copies the arrays of a built-in default such as CPU_I7_9700K_Curve. For the defaults
        /// shown, each getter call returns a newly built array.
        /// </summary>
        public CurveEntity(CurveType type, DefaultCurve curve)
            : this(type, curve.Temps, curve.Powers)
        {
        }

        #endregion
    }
}
