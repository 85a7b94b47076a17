// Stand-in for UnityEngine.Resources: loads the assets shipped in the output's Resources folder (.asset JSON with its m_Script, .prefab JSON, .png, text) and those the host or a test registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The folder the assets are read from.</summary>
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Makes an object (a level-content prefab built by the host or a test) loadable under a path.</summary>
		public static void Register(string path, Object asset)
		{
			loaded[path] = asset;
		}

		internal static void Forget()
		{
			loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (!loaded.TryGetValue(path, out Object asset))
			{
				string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file == null)
					return null;
				asset = Read(file);
				asset.name = Path.GetFileName(path);
				loaded[path] = asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		static Object Read(string file)
		{
			switch (Path.GetExtension(file))
			{
				case ".asset":
					JObject json = JObject.Parse(File.ReadAllText(file));
					Type type = FindType((string)json["m_Script"]);
					ScriptableObject so = ScriptableObject.CreateInstance(type);
					JsonSerializer.Create(Settings).Populate(json.CreateReader(), so);
					return so;
				case ".prefab":
					return BuildPrefab(JObject.Parse(File.ReadAllText(file)), Path.GetFileNameWithoutExtension(file));
				case ".png":
					var texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					return texture;
				default:
					return new TextAsset(File.ReadAllBytes(file));
			}
		}

		static GameObject BuildPrefab(JObject json, string name)
		{
			var go = new GameObject((string)json["name"] ?? name, false);
			foreach (JToken component in json["components"] ?? new JArray())
				go.AddComponentInternal(FindType((string)component), false);
			foreach (JObject child in (json["children"] ?? new JArray()).OfType<JObject>())
				BuildPrefab(child, "child").transform.SetParent(go.transform, false);
			return go;
		}

		internal static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
		}

		/// <summary>Unity's serialization: public fields and fields marked SerializeField, no properties.</summary>
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

		sealed class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))));
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				// Marks every field writable, readonly ones included, so JSON fills them, where
				// Unity's serializer leaves readonly fields out.
				property.Readable = property.Writable = true;
				return property;
			}
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			// No Awake or OnEnable runs on the new instance, where Unity's CreateInstance calls
			// both.
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
