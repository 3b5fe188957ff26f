namespace CyvaVan.LinkService.Service.Base
{
   using System;
   using System.Diagnostics;
   using System.ServiceProcess;

   /// <summary>
   /// Service base with device-event hooks. It stands on <see cref="ServiceBase"/>, so the
   /// Windows service manager and Mono's mono-service both host it.
   /// </summary>
   public abstract class ServiceBaseEx : ServiceBase
   {
      /// <summary>
      /// Hands the service to the host; under Mono this returns at once unless started by mono-service.
      /// </summary>
      public static void Run( ServiceBaseEx service )
      {
         ServiceBase.Run( service );
      }

      protected override void OnStart( string[] args )
      {
         base.OnStart( args );

         // The service manager hands out a status handle only on Windows; elsewhere no device
         // events arrive, and a zero handle registers nothing.
         RegisterDeviceNotification( Environment.OSVersion.Platform == PlatformID.Win32NT ? ServiceHandle : IntPtr.Zero );
      }

      protected override void OnStop()
      {
         UnregisterDeviceNotification();

         base.OnStop();
      }

      protected override void OnShutdown()
      {
         UnregisterDeviceNotification();

         base.OnShutdown();
      }

      /// <summary>
      /// Device event from the service manager (DBT_* event type, its DEV_BROADCAST data and context).
      /// </summary>
      protected virtual void HandleDeviceEvent( int eventType, IntPtr eventData, IntPtr context )
      {
         Trace.WriteLine( Res.GetString( Res.HandleDeviceEvent, eventType.ToString() ) );
      }

      protected virtual void RegisterDeviceNotification( IntPtr statusHandle )
      {
         Trace.WriteLine( Res.GetString( Res.RegisterDeviceNotification, statusHandle.ToString() ) );
      }

      protected virtual void UnregisterDeviceNotification()
      {
         Trace.WriteLine( Res.GetString( Res.UnregisterDeviceNotification ) );
      }
   }
}
