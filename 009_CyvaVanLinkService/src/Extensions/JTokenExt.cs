/*
 * Reads a named property of a JSON object as type T and returns T's default when the property is
 * absent.
 */
using Newtonsoft.Json.Linq;

namespace CyvaVan.LinkService.Extensions
{
	internal static class JTokenExt
	{
		internal static T ReadValue<T>(this JObject token, string name)
		{
			if (token.TryGetValue(name, out var value))
			{
				return value.Value<T>();
			}

			return default(T);
		}
	}
}
