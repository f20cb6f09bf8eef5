/*
 * Wraps MiniJSON to move between JSON text and typed objects. Parsing yields generic dictionaries,
 * lists and boxed primitives; the func argument converts that generic graph into the target type
 * when reading and back when writing, applied to the whole object, to each value of a dictionary
 * or to each item of a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class SerializeUtils
{
    public static void SaveFile(string filename, byte[] data)
    {
    }

    public static byte[] LoadFile(string filename)
    {
        return null;
    }

    public static string SerializeObjectToJson(object obj)
    {
        return Json.Serialize(obj);
    }

    public static string SerializeObjectToJson(object obj, Func<object, object> func)
    {
        // func runs before serialization, so it must return a graph MiniJSON can write, such as
        // dictionaries, lists and primitives.
        return SerializeObjectToJson(SerializeObject(obj, func));
    }

    public static string SerializeArrayToJson(IList list, Func<object, object> func)
    {
        return SerializeObjectToJson(SerializeArray(list, func));
    }

    public static string SerializeDictionaryToJson(IDictionary obj, Func<object, object> func)
    {
        return SerializeObjectToJson(SerializeDictionary(obj, func));
    }
    
    public static IDictionary SerializeDictionary(IDictionary obj, Func<object, object> func)
    {
        if (obj == null)
        {
            return null;
        }
        // Keys are kept as they are and only values pass through func.
        var dict = new Dictionary<object, object>();
        foreach (var key in obj.Keys)
        {
            dict[key] = func(obj[key]);
        }
        return dict;
    }

    public static IList SerializeArray(IList list, Func<object, object> func)
    {
        if (list == null)
        {
            return null;
        }
        var arr = new object[list.Count];

        for (var i = 0; i < list.Count; i++)
        {
            arr[i] = func(list[i]);
        }
        return arr;
    }

    public static object SerializeObject(object obj, Func<object, object> func)
    {
        return func(obj);
    }

    public static T DeserializeObjectFromJson<T>(string json, Func<object, object> func) where T : new()
    {
        // The JSON must hold an object at the top level; the parsed dictionary is handed whole to
        // func, whose result is cast to T.
        return DeserializeObject<T>(DeserializeDictionaryFromJson(json), func);
    }

    public static T DeserializeObjectFromJson<T>(string json)
    {
        return (T)DeserializeObjectFromJson(json);
    }

    public static object DeserializeObjectFromJson(string json)
    {
        return Json.Deserialize(json);
    }

    public static Dictionary<string, T> DeserializeDictionaryFromJson<T>(string json, Func<object, object> func)
    {
        var dict = DeserializeDictionaryFromJson(json);
        // Whenever parsing yields null, this returns null instead of an empty dictionary.
        if (dict == null)
        {
            return null;
        }
        return DeserializeDictionary<T>(dict, func);
    }

    public static Dictionary<string, T> DeserializeDictionary<T>(IDictionary dict, Func<object, object> func)
    {
        if (dict == null)
        {
            return null;
        }
        var obj = new Dictionary<string, T>();

        foreach (var key in dict.Keys)
        {
            // Keys are cast to string, which holds for keys of a parsed JSON object.
            obj[(string)key] = DeserializeObject<T>(dict[key], func);
        }
        return obj;
    }

    public static T DeserializeObject<T>(object obj, Func<object, object> func)
    {
        return (T)func(obj);
    }

    public static Dictionary<string, object> DeserializeDictionaryFromJson(string json)
    {
        return DeserializeObjectFromJson<Dictionary<string, object>>(json);
    }

    public static List<T> DeserializeArrayFromJson<T>(string json, Func<object, object> func)
    {
        // as turns a non-array top level into null instead of throwing.
        var list = Json.Deserialize(json) as List<object>;
        if (list == null)
        {
            return null;
        }

        return DeserializeArray<T>(list, func);
    }

    public static List<T> DeserializeArray<T>(IList list, Func<object, object> func)
    {
        // list must not be null; unlike the dictionary version there is no null check.
        var ret = new List<T>();

        foreach (var item in list)
        {
            ret.Add(DeserializeObject<T>(item, func));
        }
        return ret;
    }

    public static List<object> DeserializeArrayFromJson(string json)
    {
        return DeserializeObjectFromJson<List<object>>(json);
    }

    public static byte[] SerializeObjectToBin(object obj)
    {
        return null;
    }

    public static T DeserializeObjectFromBin<T>(byte[] bin)
    {
        return default(T);
    }

    /// <summary>
    /// Only casts, so it suits values already of type T, such as booleans; a JSON number parsed as
    /// long will not unbox to int.
    /// </summary>
    public static object JsonToObject<T>(object obj)
    {
        return (T)obj;
    }

    public static object JsonToInt(object obj)
    {
        // Convert accepts the long or double MiniJSON produces: 42 stays 42, and 3.7 becomes 4.
        return Convert.ToInt32(obj);
    }

}
