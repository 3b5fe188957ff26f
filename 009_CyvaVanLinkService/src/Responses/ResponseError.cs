/*
 * Error part of a reply; the code is written as the name of the enum member rather than its
 * number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.LinkService.Responses
{
	class ResponseError
	{
		[JsonProperty("text")]
		public string Text { get; set; }

		[JsonProperty("code")]
		[JsonConverter(typeof(StringEnumConverter))]
		public ErrorCode Code { get; set; }
	}
}
