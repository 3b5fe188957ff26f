/*
 * Exception that carries only a text message, which it hands unchanged to the base exception.
 */
namespace CyvaVan.LinkService.Exceptions
{
	public class ParseParametersException : System.Exception
	{
		public ParseParametersException(string message) : base(message)
		{
		}
	}
}
