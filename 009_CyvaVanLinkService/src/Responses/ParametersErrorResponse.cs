/*
 * Error reply with the parse-parameters code, whose text puts a fixed explanatory prefix before
 * the given message.
 */
namespace CyvaVan.LinkService.Responses
{
	class ParametersErrorResponse : ObjectResponse
	{
		public ParametersErrorResponse(int requestNumber, string message) : base(requestNumber)
		{
			Error = new ResponseError
			{
				Code = ErrorCode.ParseParameters,
				Text = "Exception while parsing parameters: " + message
			};
		}
	}
}
