/*
 * Tags a class with a USB vendor and product ID pair it handles; a class can carry several tags.
 * Match compares the IDs without regard to case and treats "*" in either field as a wildcard.
 */
using System;
using System.Collections.Generic;

namespace SIUSBXpWrapper
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class MatchDeviceAttribute : Attribute
    {
        #region Fields

        private static readonly IEqualityComparer<string> Comparer = StringComparer.OrdinalIgnoreCase;

        #endregion Fields

        #region Constructors

        public MatchDeviceAttribute(string vid, string pid)
        {
            Vid = vid;
            Pid = pid;
        }

        #endregion Constructors

        #region Properties

        public string Vid { get; private set; }

        public string Pid { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Example: Vid "*" and Pid "abcd" match ("1234", "ABCD") through the third clause; Vid
        /// "1234" with Pid "*" matches any PID for that VID.
        /// </summary>
        internal bool Match(string vid, string pid)
        {
            return Comparer.Equals(Vid, "*") && Comparer.Equals(Pid, "*")
                || Comparer.Equals(Vid, vid) && Comparer.Equals(Pid, pid)
                || Comparer.Equals(Vid, "*") && Comparer.Equals(Pid, pid)
                || Comparer.Equals(Vid, vid) && Comparer.Equals(Pid, "*");
        }

        #endregion Methods
    }
}
