/*
 * Error reply with the parse-parameters code, whose text is the given message passed through
 * unchanged.
 */
namespace CyvaVan.LinkService.Responses
{
	class ParseParametersErrorResponse : ObjectResponse
	{
		public ParseParametersErrorResponse(int requestNumber, string message) : base(requestNumber)
		{
			Error = new ResponseError
			{
				Code = ErrorCode.ParseParameters,
				Text = message
			};
		}
	}
}
