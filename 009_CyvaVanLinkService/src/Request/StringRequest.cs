/*
 * Request whose parameters are a single string, sent under a method name chosen by the caller.
 */
namespace CyvaVan.LinkService.Request
{
    public class StringRequest : BaseRequest<string>
    {
        public StringRequest(string methodName, string value)
        {
            MethodName = methodName;
            Params = value;
        }
    }
}
