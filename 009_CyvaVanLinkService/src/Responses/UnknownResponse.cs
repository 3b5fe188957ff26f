/*
 * Error reply with the unknown-method code and a fixed text; it carries no result.
 */
namespace CyvaVan.LinkService.Responses
{
	class UnknownResponse : ObjectResponse
	{
		public UnknownResponse(int requestNumber)
			: base(requestNumber)
		{
			Error = new ResponseError
			{
				Code = ErrorCode.UnknownMethod,
				Text = "Method is absent on server"
			};
		}
	}
}
