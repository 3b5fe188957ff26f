/*
 * Returns the given message text unchanged, joins it with one or two more strings using ", "
 * between them, or appends an exception's full text after ": ". No resource lookup happens at all.
 * The constants are fixed English message texts, each of which can be passed as the value
 * argument.
 */
namespace CyvaVan.LinkService.Service.Base
{
   using System;

   /// <summary>
   /// Resource wrapper.
   /// </summary>
   internal static class Res
   {
      /// <summary>
      /// Gets the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns></returns>
      public static string GetString( string value )
      {
         // The key is the text itself, so GetString(StartFailed) yields "Start Failed".
         return value;
      }

      /// <summary>
      /// Gets the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="ext">The extier.</param>
      /// <returns></returns>
      public static string GetString( string value, string ext )
      {
         // Example: ("Stop Failed", "x") gives "Stop Failed, x". A null ext interpolates as an
         // empty string, giving "Stop Failed, ".
         return $"{value}, {ext}";
      }

      /// <summary>
      /// Gets the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="ext">The extier 1.</param>
      /// <param name="ext1">The extier 2.</param>
      /// <returns></returns>
      public static string GetString( string value, string ext, string ext1 )
      {
         // ("Start Failed", "a", "b") gives "Start Failed, a, b". Nulls become empty segments, as
         // in the two-argument overload.
         return $"{value}, {ext}, {ext1}";
      }

      /// <summary>
      /// Gets the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="e">The e.</param>
      /// <returns></returns>
      public static string GetString( string value, Exception e )
      {
         // e.ToString() carries the exception type, message and stack trace, so the result can
         // span many lines. A null e throws NullReferenceException here.
         return $"{value}: {e.ToString()}";
      }

      public const string ContinueSuccessful = "Continue Successful";
      public const string ContinueFailed = "Continue Failed";
      public const string CommandSuccessful = "Command Successful";
      public const string CommandFailed = "Command Failed";
      public const string PauseSuccessful = "Pause Successful";
      public const string PauseFailed = "Pause Failed";
      public const string PowerEventOK = "Power Event OK";
      public const string PowerEventFailed = "Power Event Failed";
      public const string SessionChangeFailed = "Session Change Failed";
      public const string FailedToUnloadAppDomain = "Failed To Unload AppDomain";
      public const string StopSuccessful = "Stop Successful";
      public const string StopFailed = "Stop Failed";
      public const string ShutdownOK = "Shutdown OK";
      public const string ShutdownFailed = "Shutdown Failed";
      public const string NoServices = "No Services";
      /// <summary>
      /// The message and its Title counterpart hold identical text.
      /// </summary>
      public const string CantRunOnWin9x = "Cant Run On Win 9x";
      public const string CantRunOnWin9xTitle = "Cant Run On Win 9x";
      public const string CantStartFromCommandLine = "Cant Start From Command Line";
      public const string CantStartFromCommandLineTitle = "Cant Start From Command Line";
      public const string StartSuccessful = "Start Successful";
      public const string StartFailed = "Start Failed";
      public const string HandleDeviceEvent = "Handle Device Event";
      public const string RegisterDeviceNotification = "Register Device Notification";
      public const string UnregisterDeviceNotification = "Unregister Device Notification";
   }
}
