/*
 * Dictionaries that can be kept in serialised data: fields of saved and fetched classes hold them
 * and they are written as JSON objects.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    [Serializable]
    public class StringIntDictionary : SerializableDictionary<string, int>
    {
    }

    [Serializable]
    public class IntStringDictionary : SerializableDictionary<int, string>
    {
    }

    [Serializable]
    public class StringStringDictionary : SerializableDictionary<string, string>
    {
    }
}
