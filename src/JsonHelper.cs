/*
 * Lets Unity's JsonUtility read and write bare JSON arrays by wrapping them in an object with a
 * single Items field.
 */
using UnityEngine;
using System;

public static class JsonHelper
{    
    /// <summary>
    /// The doubled braces are format escapes, so a json of [1,2] becomes { "Items": [1,2]}.
    /// </summary>
    static readonly string helperFormat = "{{ \"Items\": {0}}}";

    public static T[] FromJson<T>(string json)
    {
        // The builder is shared, so it is cleared first.
        GameUtils.tempStringBuilder.Length = 0;
        GameUtils.tempStringBuilder.AppendFormat(helperFormat, json);

        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(GameUtils.tempStringBuilder.ToString());
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
