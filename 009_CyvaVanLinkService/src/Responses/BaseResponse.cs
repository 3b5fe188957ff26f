/*
 * Generic reply, serialized as number, error and result. The number is the request number passed
 * in and cannot be changed afterwards. The one-argument constructor leaves the error null.
 */
using Newtonsoft.Json;

namespace CyvaVan.LinkService.Responses
{
	abstract class BaseResponse<T>
	{
		protected BaseResponse(int requestNumber)
			: this(requestNumber, null)
		{
		}

		protected BaseResponse(int requestNumber, ResponseError error)
		{
			Number = requestNumber;
			Error = error;
		}

		[JsonProperty("number")]
		public int Number { get; private set; }

		[JsonProperty("error")]
		public ResponseError Error { get; set; }

		[JsonProperty("result")]
		public T Result { get; set; }
	}
}
