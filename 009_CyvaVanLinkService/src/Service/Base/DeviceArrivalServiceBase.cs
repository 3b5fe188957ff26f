namespace CyvaVan.LinkService.Service.Base
{
   using System;
   using System.Reactive.Linq;
   using System.Reactive.Subjects;
   using System.Runtime.InteropServices;
   using Common.Connection;
   using System.Reactive.Concurrency;
   using CyvaVan.Module.Common.HID;

   /// <summary>
   /// Base Link service class, wrapping logic for listeners reaction.
   /// </summary>
   public abstract class DeviceArrivalServiceBase : LoggerServiceBase
   {
      #region Fields

      /// <summary>
      /// The on device arrival.
      /// </summary>
      protected readonly Subject<object> onDeviceArrival = new Subject<object>();

      #endregion

      #region Variables

      // Devices may come and go too fast or come together so debouncing the notification
      // gives us a real device count when we get notified of USB events.
      protected IDisposable subscription;

      #endregion

      #region Variables

      // Service handle recipient, notifications for all device interface classes.
      private const int DeviceNotifyFlags = 5;

      private IntPtr deviceNotificationHandle = IntPtr.Zero;

      #endregion

      #region Constructors

      public DeviceArrivalServiceBase()
      {
         // Throttle emits only after 250 ms pass with no new event, so a burst of arrivals and
         // removals yields one OnDeviceArrival call, made on a scheduler thread rather than the
         // service control thread.
         subscription = onDeviceArrival.Throttle( TimeSpan.FromMilliseconds( 250 ) ).Subscribe( s => OnDeviceArrival() );
      }

      #endregion

      #region ServiceBase

      protected override void OnStart( string[] args )
      {
         base.OnStart( args );
      }

      protected abstract void OnDeviceArrival();

      /// <summary>
      /// The throttle subscription is released before the base disposal so no pending notification
      /// fires into a service that is being torn down.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing && subscription != null )
         {
            subscription.Dispose();
            subscription = null;
         }

         base.Dispose( disposing );
      }

      #endregion

      #region Helpers

      /// <summary>
      /// The base handler runs first; any failure reading the event data is logged rather than
      /// thrown back into the service control dispatcher.
      /// </summary>
      protected override void HandleDeviceEvent( int eventType, IntPtr eventData, IntPtr context )
      {
         base.HandleDeviceEvent( eventType, eventData, context );

         try
         {
            switch( eventType )
            {
               case Win32.DBT_DEVICEARRIVAL:
               case Win32.DBT_DEVICEREMOVECOMPLETE:

                  Win32.DEV_BROADCAST_HDR dev_broadcast_hdr = (Win32.DEV_BROADCAST_HDR)Marshal.PtrToStructure( eventData, typeof( Win32.DEV_BROADCAST_HDR ) );

                  // Only device interface notifications are forwarded; volume, port and other
                  // header types are ignored even on arrival or removal.
                  if( dev_broadcast_hdr.dbcc_devicetype == Win32.DBT_DEVTYP_DEVICEINTERFACE )
                  {
                     // The payload carries no information; subscribers only learn that something
                     // changed and must query the current device set themselves.
                     onDeviceArrival.OnNext( null );
                  }
                  break;
               // A query-remove drops the registration entirely, so no further arrival or removal
               // events reach this service until registration is made again.
               case Win32.DBT_QUERYREMOVE://ok to remove device
                  UnregisterDeviceNotification();
                  break;
            }
         }
         catch( Exception e )
         {
            Logger.Error( e );
         }
      }

      protected override void RegisterDeviceNotification( IntPtr statusHandle )
      {
         base.RegisterDeviceNotification( statusHandle );

         // No device events come outside Windows: the HID device list the modules read tells when
         // a device comes or goes, and feeds the same subject.
         if( Environment.OSVersion.Platform != PlatformID.Win32NT )
         {
            HidDeviceCachedProvider.DeviceList.Changed += ( sender, e ) => onDeviceArrival.OnNext( null );
         }

         try
         {
            // A zero status handle means there is no service to receive notifications, so nothing
            // is registered and the stored handle stays zero.
            if( statusHandle != IntPtr.Zero )
            {
               Win32.DEV_BROADCAST_DEVICEINTERFACE dbdi = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
               int size = Marshal.SizeOf( dbdi );
               dbdi.dbcc_size = size;
               dbdi.dbcc_devicetype = Win32.DBT_DEVTYP_DEVICEINTERFACE;

               IntPtr dbdi_ptr = new IntPtr();
               dbdi_ptr = Marshal.AllocHGlobal( size );
               Marshal.StructureToPtr( dbdi, dbdi_ptr, true );

               // The returned handle is kept so unregistering can release it; a failed call
               // returns zero, which unregistering then skips.
               deviceNotificationHandle = Win32.RegisterDeviceNotification( statusHandle, dbdi_ptr, DeviceNotifyFlags );
            }
         }
         catch( Exception e )
         {
            Logger.Error( e );
         }
      }

      protected override void UnregisterDeviceNotification()
      {
         base.UnregisterDeviceNotification();

         try
         {
            // Resetting to zero makes a second call a no-op, so query-remove followed by stop does
            // not unregister twice.
            if( deviceNotificationHandle != IntPtr.Zero )
            {
               Win32.UnregisterDeviceNotification( deviceNotificationHandle );
               deviceNotificationHandle = IntPtr.Zero;
            }
         }
         catch( Exception e )
         {
            Logger.Error( e );
         }
      }

      #endregion
   }
}
