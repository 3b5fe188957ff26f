/*
 * Generic outgoing request, serialized to JSON as number, method and parameters.
 */
using Newtonsoft.Json;

namespace CyvaVan.LinkService.Request
{
    public abstract class BaseRequest<T>
    {
        /// <summary>
        /// The counter is static per closed generic type, so StringRequest and
        /// AutodetectResultRequest each start counting at 1 and never share numbers.
        /// </summary>
        private static int requestNumber = 1;

        protected BaseRequest()
        {
            Number = requestNumber++;
        }

        [JsonProperty("number")]
        public int Number { get; set; }

        [JsonProperty("method")]
        public string MethodName { get; set; }

        [JsonProperty("parameters")]
        public T Params { get; set; }
    }
}
