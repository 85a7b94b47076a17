// Stand-in for the small JSON helper (JsonEncode/JsonDecode): Hashtable and ArrayList in and out through Newtonsoft.Json; numbers come back as double, null when the text is not JSON.
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
	static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

	public static string JsonEncode(object json)
	{
		try
		{
			return JsonConvert.SerializeObject(json, settings);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	public static object JsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			return ToPlain(JsonConvert.DeserializeObject<JToken>(json, settings));
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object ToPlain(JToken token)
	{
		if (token == null)
			return null;
		switch (token.Type)
		{
			case JTokenType.Object:
				var table = new Hashtable();
				foreach (JProperty property in ((JObject)token).Properties())
					table[property.Name] = ToPlain(property.Value);
				return table;
			case JTokenType.Array:
				var list = new ArrayList();
				foreach (JToken item in token)
					list.Add(ToPlain(item));
				return list;
			case JTokenType.Integer:
			case JTokenType.Float:
				return token.Value<double>();
			default:
				return ((JValue)token).Value;
		}
	}
}
