/*
 * Wraps Newtonsoft Json.NET to turn objects into JSON and back, with a compressed form made of
 * UTF-8 JSON bytes passed through CLZF2 and then Base64-encoded. Plain deserialize and serialize
 * swallow exceptions and return default(T) or null, while the compressed deserialize rethrows.
 * Each deserialize clears the static errors list.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


public class JsonHelper{

    static List<string> errors = new List<string>();

    #region Public Functions
    public static T DeserializeObject<T>(string json)
    {
        errors.Clear();

        T t;
        try
        {
            t = JsonConvert.DeserializeObject<T>(json);
        }
        catch (Exception)
        {
            // Malformed JSON gives default(T), for example null for classes or 0 for int, which
            // cannot be told apart from JSON holding that value.
            t = default(T);
        }

        return t;
    }

    public static T DeserializeObjectWithCompression<T>(string json)
    {
        errors.Clear();
        T t;
        try
        {
            // Undoes SerializeObjectWithCompression in reverse order: Base64 decode,
            // CLZF2.Decompress, UTF-8 decode, then parse.
            byte[] data = Convert.FromBase64String(json);
            byte[] decompressdata = CLZF2.Decompress(data);
            string tempJson = Encoding.UTF8.GetString(decompressdata);

            t = JsonConvert.DeserializeObject<T>(tempJson);

        }
        catch (Exception e)
        {
            t = default(T);
            throw e;
        }

        return t;
    }

    public static string SerializeObject(object obj)
    {
        return SerializeObject<object>(obj);
    }
    public static string SerializeObject<T>(object obj)	
    {
        
    	string str = null;
        try
        {
            // A serialization failure leaves str null.
            str = JsonConvert.SerializeObject( obj);
        }
        catch (Exception)
        {
        }
    	
    	return  str;
        
    }

    public static string SerializeObjectWithCompression<T>(object obj)
    {

        string str = null;
        try
        {
            str = JsonConvert.SerializeObject(obj);
        }
        catch (Exception)
        {
        }
        // The UTF-8 JSON bytes go through CLZF2.Compress, and the result is Base64-encoded so it
        // fits in a string.
        byte[] data = Encoding.UTF8.GetBytes(str);
        byte[] compressdata = CLZF2.Compress(data);
        return Convert.ToBase64String(compressdata);

    }

    #endregion
}
