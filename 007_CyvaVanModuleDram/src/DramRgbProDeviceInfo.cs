/*
 * Decodes a raw device-info byte buffer at fixed offsets on each property read, giving the product
 * ID, two firmware versions and a mode derived from that ID.
 */
using System;

namespace CyvaVan.Module.Dram {
  internal sealed class DramRgbProDeviceInfo {
    public const Int32 Size = 30;

    #region VID

    public const UInt16 VID = 0x1B1C;

    #endregion

    #region PIDs

    public const UInt16 FalcataApplicationPid = 0x0101;
    public const UInt16 KopisApplicationPid = 0x0201;

    public const UInt16 FalcataBootloaderPid = 0x100;
    public const UInt16 KopisBootloaderPid = 0x200;

    #endregion

    /// <summary>
    /// Stores the array as given, and nothing is parsed until a property is read.
    /// </summary>
    public DramRgbProDeviceInfo(Byte[] data) {
      Data = data;
    }

    public Byte[] Data {
      get;
      set;
    }

    public UInt16 PID {
      get {
        return BitConverter.ToUInt16(Data, 2);
      }
    }

    /// <summary>
    /// Byte 5 is the major part and byte 4 the minor, so bytes 4..7 of 02 01 05 00 give 1.2.5 on a
    /// little-endian machine.
    /// </summary>
    public Version Bootloader {
      get {
        return new Version(Data[5], Data[4], BitConverter.ToUInt16(Data, 6));
      }
    }

    /// <summary>
    /// Uses the same layout as Bootloader, shifted to bytes 8..11.
    /// </summary>
    public Version Application {
      get {
        return new Version(Data[9], Data[8], BitConverter.ToUInt16(Data, 10));
      }
    }

    public DramRgbProMode DeviceMode {
      get {
        // Any product ID other than the four listed yields Unknown.
        switch(PID) {
          case KopisApplicationPid:
          case FalcataApplicationPid:
            return DramRgbProMode.Application;
          case KopisBootloaderPid:
          case FalcataBootloaderPid:
            return DramRgbProMode.Bootloader;
          default:
            return DramRgbProMode.Unknown;
        }
      } // DeviceMode
    }
  }
} // CyvaVan.Module.Dram
