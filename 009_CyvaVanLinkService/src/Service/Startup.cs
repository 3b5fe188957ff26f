/*
 * Reads the startup flags once in the constructor and keeps them until ConfigureDependencies
 * passes them to GlobalLocator.Init. After Init, NLogConfigurator is resolved from the kernel and
 * configured, so the object must be constructed before ConfigureDependencies is called.
 */
namespace CyvaVan.LinkService.Service
{
   using Common.Shared.Logger;
   using DeviceCache;
   using Ninject;
   using System.Collections.Generic;
   using System.Linq;

   /// <summary>
   /// Service startup
   /// </summary>
   public class Startup
   {
      #region Constructor

      /// <summary>
      /// Initializes a new instance of the <see cref="Startup"/> class.
      /// </summary>
      /// <param name="args">Service starup arguments</param>
      public Startup( string[] args )
      {
         ParseArgs( args );
      }

      #endregion

      #region Consts

      public const string TestModeOptionName = "-test";
      public const string TestAllModeOptionName = "-testall";
      private const string PauseArgumentName = "-pause";

      #endregion

      #region Variables

      private bool isTestMode;
      private bool isTestAllMode;
      private int pause;

      #endregion

      #region Methods

      /// <summary>
      /// Parse arguments.
      /// </summary>
      /// <param name="args"></param>
      private void ParseArgs( string[] args )
      {
         List<string> arguments = args.ToList();

         // Matching is exact and case-sensitive, so "-Test" leaves the mode off.
         if( arguments.IndexOf( TestModeOptionName ) >= 0 )
         {
            isTestMode = true;
         }

         if( arguments.IndexOf( TestAllModeOptionName ) >= 0 )
         {
            isTestAllMode = true;
         }

         // IndexOf returns -1 when "-pause" is absent, which makes pauseIndex 0 and fails the
         // guard on the next line.
         int pauseIndex = args.ToList().IndexOf( PauseArgumentName ) + 1;
         // With {"-pause","500"}, pauseIndex is 1 and str is "500". If "-pause" is the last
         // argument, str is empty.
         string str = pauseIndex > 0 && args.Length > pauseIndex ? args[pauseIndex] : string.Empty;
         if( !int.TryParse( str, out pause ) )
         {
            // A missing, empty or non-numeric value becomes 1000. Negative numbers parse and are
            // kept as they are.
            pause = 1000;
         }
      }

      /// <summary>
      /// Initialize global configuration.
      /// </summary>
      public void ConfigureDependencies()
      {
         // Init has to run before Kernel is read on the next line.
         GlobalLocator.Init( isTestMode, isTestAllMode, pause );

         GlobalLocator.Kernel.Get<NLogConfigurator>().Configure();
      }

      #endregion
   }
}
