/*
 * Static wrappers over JsonFx's JsonReader and JsonWriter for converting between JSON text and
 * objects, plus a byte-array overload.
 */
using System.Text;

using UnityEngine;
using JsonFx.Json;

public static class JsonUtil {

	///////////////////////////////////////////////////////////////////////////////
	// STATIC FUNCTIONS
	///////////////////////////////////////////////////////////////////////////////
	public static T FromJson<T>(byte[] bytes) {
		// The bytes are decoded as UTF-8 text, then parsed by the string overload.
		string jsonString = Encoding.UTF8.GetString(bytes);
		return FromJson<T>(jsonString);
	}

	public static T FromJson<T>(string jsonString) {
        return JsonReader.Deserialize<T>(jsonString);
	}

	public static string ToJson(object obj) {
        return JsonWriter.Serialize(obj);
	}
	
}
