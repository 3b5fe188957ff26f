/*
 * Reply with an untyped result, built with or without an error; the error replies in this
 * namespace derive from it.
 */
namespace CyvaVan.LinkService.Responses
{
	class ObjectResponse : BaseResponse<object>
	{
		public ObjectResponse(int requestNumber)
			: base(requestNumber)
		{
		}

		public ObjectResponse(int requestNumber, ResponseError error)
			: base(requestNumber, error)
		{
		}

	}
}
