using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using System;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware
{
  /// <summary>
  /// Shared LED layout is 16 pump LEDs followed by 8 fan LEDs, so 24 LEDs in all.
  /// </summary>
  internal static class HardwareLedHelper
  {
    #region Properties and Constants

    public static byte MaxLedCount = 80;

    private static byte PumpLedCount = 16;
    private static byte CujoFanLedCount = 8;

    #endregion

    /// <summary>
    /// Returns 24, which is the pump plus fan total and is separate from the MaxLedCount field.
    /// </summary>
    public static byte GetMaxLedCount()
    {
      return (byte)(PumpLedCount + CujoFanLedCount);
    }

    internal static byte[] Mirror(this byte[] values)
    {
      // Reflects each value across the midpoint of the range; for {2, 5, 9} the sum is 11, giving
      // {9, 6, 2}.
      byte mirroringValue = (byte)(values.Max(v => v) + values.Min(v => v));

      return Mirror(values, mirroringValue);
    }

    /// <summary>
    /// Changes the array in place and returns that same array.
    /// </summary>
    internal static byte[] Mirror(this byte[] values, byte mirroringValue)
    {
      for (int i = 0; i < values.Length; i++)
      {
        values[i] = (byte)(mirroringValue - values[i]);
      }

      return values;
    }
    /// <summary>
    /// The 16 leading pump entries stay 0, so the pump always reads palette index 0 and the source
    /// array fills the fan slots; 8 sources give 24 entries.
    /// </summary>
    internal static byte[] ExpandIndexes(byte[] source)
    {
      byte[] target = new byte[PumpLedCount + source.Length];
      Buffer.BlockCopy(source, 0, target, PumpLedCount, source.Length);

      return target;
    }

    /// <summary>
    /// Takes color and backColor and blends them together based on strength
    /// </summary>
    /// <param name="color">Primary color being blended</param>
    /// <param name="backColor">Secondary color being blended</param>
    /// <param name="amount">Strength of blend. Should be between 0 and 1</param>
    /// <returns>Single color based on ratio strength of the two inputs.</returns>
    public static RgbColor Blend(this RgbColor color, RgbColor backColor, double amount)
    {
      // This truncates rather than rounds; amounts outside 0..1 can overflow the byte, and the
      // unchecked cast then wraps the value.
      byte red = (byte)((color.Red * amount) + (backColor.Red * (1 - amount)));
      byte green = (byte)((color.Green * amount) + (backColor.Green * (1 - amount)));
      byte blue = (byte)((color.Blue * amount) + (backColor.Blue * (1 - amount)));
      return new RgbColor(red, green, blue);
    }
  }
}
