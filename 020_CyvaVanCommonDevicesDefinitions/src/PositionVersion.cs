namespace CyvaVan.Common
{
    /// <summary>
    /// A version of two numbers as a device reports it, e.g. "2.5".
    /// </summary>
    public struct TwoPositionVersion
    {
        public TwoPositionVersion(byte major, byte minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        public byte Major { get; private set; }

        public byte Minor { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}.{1}", this.Major, this.Minor);
        }
    }

    /// <summary>
    /// A version of three numbers as a device reports it, e.g. "1.2.3".
    /// </summary>
    public struct ThreePositionVersion
    {
        public ThreePositionVersion(byte major, byte minor, byte build)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
        }

        public byte Major { get; private set; }

        public byte Minor { get; private set; }

        public byte Build { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", this.Major, this.Minor, this.Build);
        }
    }
}
