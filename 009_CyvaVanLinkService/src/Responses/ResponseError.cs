using Newtonsoft.Json;

namespace CyvaVan.LinkService.Responses
{
	/// <summary>
	/// Error payload, serialized as text and code.
	/// </summary>
	class ResponseError
	{
		[JsonProperty("text")]
		public string Text { get; set; }

		[JsonProperty("code")]
		public ErrorCode Code { get; set; }
	}
}
