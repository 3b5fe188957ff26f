/*
 * Builds dictionaries keyed by every value of an enum and wraps dictionaries read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyvaVan.Common.Shared.Utils
{
    public static class DictionaryCreator
    {
        public static Dictionary<E, T> InitializeDictionary<E, T>(Func<T> creator)
        {
            Dictionary<E, T> dictionary = new Dictionary<E, T>();

            foreach (var element in EnumsUtil.GetAllValuesEnum<E>())
            {
                // creator runs once per enum value, so each key gets its own instance; members
                // sharing a value overwrite the same key rather than throwing.
                dictionary[element] = creator.Invoke();
            }

            return dictionary;
        }

        public static Dictionary<E, T> InitializeDictionary<E, T>() where T : new()
        {
            return InitializeDictionary<E, T>(() =>
                {
                    // default(T) is non-null only for value types, which get their default;
                    // reference types get new T().
                    if (default(T) != null)
                    {
                        return default(T);
                    }
                    
                    return new T();
                });
        }
        
        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(
               this IDictionary<TKey, TValue> dictionary)
        {
            // Wraps rather than copies, so later changes to the source show through.
            return new ReadOnlyDictionary<TKey, TValue>(dictionary);
        }
    }
}
