/*
 * Holds user32 device-broadcast declarations: event codes, the header and device-interface
 * structures laid out sequentially for marshalling, and the register and unregister calls.
 */
namespace CyvaVan.LinkService.Service.Base
{
   using System;
   using System.Runtime.InteropServices;

   /// <summary>
   /// Device-broadcast constants, structures and calls of user32 (Windows only).
   /// </summary>
   internal static class Win32
   {
      public const int DBT_DEVICEARRIVAL = 0x8000;
      public const int DBT_QUERYREMOVE = 0x8001;
      public const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
      public const int DBT_DEVTYP_DEVICEINTERFACE = 5;

      /// <summary>
      /// The header is the common prefix of the broadcast structures; dbcc_devicetype tells which
      /// structure follows, such as DBT_DEVTYP_DEVICEINTERFACE.
      /// </summary>
      [StructLayout( LayoutKind.Sequential )]
      public struct DEV_BROADCAST_HDR
      {
         public int dbcc_size;
         public int dbcc_devicetype;
         public int dbcc_reserved;
      }

      [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
      public struct DEV_BROADCAST_DEVICEINTERFACE
      {
         public int dbcc_size;
         public int dbcc_devicetype;
         public int dbcc_reserved;
         public Guid dbcc_classguid;
         /// <summary>
         /// Only the first character of a variable-length name that runs past the struct's end;
         /// read the rest from the native buffer.
         /// </summary>
         public char dbcc_name;
      }

      [DllImport( "user32.dll", SetLastError = true )]
      public static extern IntPtr RegisterDeviceNotification( IntPtr recipient, IntPtr notificationFilter, int flags );

      [DllImport( "user32.dll", SetLastError = true )]
      public static extern bool UnregisterDeviceNotification( IntPtr handle );
   }
}
