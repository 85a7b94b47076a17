// Stand-in for JsonFx.Json: JsonReader and JsonWriter hand on to Newtonsoft.Json with JsonFx's rules (public fields and properties with any setter, enums by name); IDataReader for readers of other formats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public interface IDataReader
	{
		string ContentType { get; }

		object Deserialize(TextReader input, Type type);
	}

	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, JsonFxRules.Settings);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, JsonFxRules.Settings);
		}
	}

	/// <summary>
	/// Public fields and public properties with a getter and any setter (private too), in declared order; get-only properties and non-public fields are left out.
	/// </summary>
	class JsonFxRules : DefaultContractResolver
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new JsonFxRules(),
			Converters = { new StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			DateParseHandling = DateParseHandling.None
		};

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			var members = new List<MemberInfo>();
			foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
				if (p.GetGetMethod() != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
					members.Add(p);
			members.AddRange(objectType.GetFields(BindingFlags.Instance | BindingFlags.Public));
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}
}
