namespace CyvaVan.LinkService.Service
{
   using Common.Connection;
   using Newtonsoft.Json;
   using Request;
   using System;

   /// <summary>
   /// Pipe server specific for device cache service.
   /// </summary>
   /// <seealso cref="T:CyvaVan.Common.Connection.PipeServerBase" />
   public class PipeServer : PipeServerBase
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="PipeServer"/> class.
      /// </summary>
      /// <exception cref="ArgumentNullException">connectionLogger</exception>
      public PipeServer( IConnectionLogger connectionLogger ) : base( connectionLogger )
      {
      }

      /// <summary>
      /// Gets the name of the pipe.
      /// </summary>
      /// <value>
      /// The name of the pipe.
      /// </value>
      protected override string PipeName => "CLinkPipeService";

      /// <summary>
      /// Sending message to clients
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="request">Actual request to send</param>
      public void Broadcast<T>( BaseRequest<T> request )
      {
         // The request is serialized once here and the same text goes to every connected client;
         // indented formatting makes each message span several lines, so clients must not treat a
         // single line as a whole message.
         var request_serialized = JsonConvert.SerializeObject( request, Formatting.Indented );
         OnBroadcast( request_serialized );
      }
   }
}
