/*
 * Reads a key of a JObject as T, giving default(T) for a null object, a missing key or a failed
 * conversion. A token that already is a T, such as a JArray, is returned itself.
 */
using System;
using Newtonsoft.Json.Linq;

public static class NewTonJsonUtil
{
    public static T TryValue<T>(this JObject jObject, string key)
    {
        JToken token;
        if (jObject == null || !jObject.TryGetValue(key, out token))
        {
            return default(T);
        }
        if (token is T)
        {
            return (T)(object)token;
        }
        try
        {
            return token.ToObject<T>();
        }
        catch (Exception)
        {
            return default(T);
        }
    }
}
