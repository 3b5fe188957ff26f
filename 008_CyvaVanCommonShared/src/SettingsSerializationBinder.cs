/*
 * Limits which types BinaryFormatter may load when settings are restored. Array types are
 * unwrapped to their element type, which must be primitive, an enum, string, or declared in a
 * namespace under the allowed prefix.
 */
using System;
using System.Runtime.Serialization;

namespace CyvaVan.Common.Shared
{
    /// <summary>
    /// Binds only primitives, enums, strings and types whose namespace starts with CyvaVan.Common.,
    /// plus arrays of these at any depth; anything else throws.
    /// </summary>
    internal sealed class SettingsSerializationBinder : SerializationBinder
    {
        private const string AllowedNamespacePrefix = "CyvaVan.Common.";

        public static readonly SettingsSerializationBinder Instance = new SettingsSerializationBinder();

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Passing false makes an unresolved name return null, which is turned into a
            // SerializationException below.
            var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);
            if(type == null)
            {
                throw new SerializationException("Unknown type in serialized settings.");
            }

            var elementType = type;
            // Unwraps nested arrays, for example int[][] to int[] to int.
            while(elementType.IsArray)
            {
                elementType = elementType.GetElementType();
            }

            // A generic type is judged by its own namespace, so a List<> from
            // System.Collections.Generic fails this test whatever its type argument. Types in the
            // global namespace have a null Namespace and are rejected.
            if(elementType.IsPrimitive || elementType.IsEnum || elementType == typeof(string)
               || (elementType.Namespace != null && elementType.Namespace.StartsWith(AllowedNamespacePrefix, StringComparison.Ordinal)))
            {
                return type;
            }

            throw new SerializationException("Type not allowed in serialized settings.");
        }
    }
}
