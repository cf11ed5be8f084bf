// Stand-in for UnitySerializer (save-data serializer): the work is handed on to Newtonsoft.Json.
// Written: public fields and get/set properties unless [DoNotSerialize]; non-public ones with
// [SerializeThis] (all fields of a [SerializeAll] class; no public ones of a [DoNotSerializePublic]
// class unless [SerializeThis]); [NonSerialized] fields and Unity Object references are skipped.
// Type names are kept, so polymorphic data round-trips. The binary form is UTF-8 JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Serialization {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class SerializeThis : Attribute { }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class SerializeAll : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DoNotSerialize : Attribute { }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class DoNotSerializePublic : Attribute { }

	public static class UnitySerializer {
		public static bool Verbose;

		static readonly JsonSerializerSettings _settings = new JsonSerializerSettings {
			TypeNameHandling = TypeNameHandling.Auto,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ContractResolver = new Resolver(),
			Converters = { new PairListDictionaryConverter() }
		};

		public static string JSONSerialize(object obj) {
			return JsonConvert.SerializeObject(obj, typeof(object), _settings);
		}

		public static object JSONDeserialize(string json) {
			return JsonConvert.DeserializeObject<object>(json, _settings);
		}

		public static byte[] Serialize(object obj) {
			return Encoding.UTF8.GetBytes(JSONSerialize(obj));
		}

		public static object Deserialize(byte[] data) {
			return JSONDeserialize(Encoding.UTF8.GetString(data));
		}

		class Resolver : DefaultContractResolver {
			protected override List<MemberInfo> GetSerializableMembers(Type type) {
				var members = new List<MemberInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
					bool all = t.IsDefined(typeof(SerializeAll), true);
					bool noPublic = t.IsDefined(typeof(DoNotSerializePublic), true);
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					foreach (FieldInfo f in t.GetFields(flags)) {
						if (f.IsDefined(typeof(DoNotSerialize), true) || f.IsNotSerialized || f.Name.Contains("<") || skipped(f.FieldType)) continue;
						if (f.IsDefined(typeof(SerializeThis), true) || (f.IsPublic ? !noPublic : all)) members.Add(f);
					}
					if (t.Namespace == "UnityEngine") continue;
					foreach (PropertyInfo p in t.GetProperties(flags)) {
						if (p.GetIndexParameters().Length > 0 || p.GetGetMethod(true) == null || p.GetSetMethod(true) == null || p.IsDefined(typeof(DoNotSerialize), true) || skipped(p.PropertyType)) continue;
						bool isPublic = p.GetGetMethod() != null && p.GetSetMethod() != null;
						if (p.IsDefined(typeof(SerializeThis), true) || (isPublic && !noPublic)) members.Add(p);
					}
				}
				return members;
			}

			// Unity Object references (also inside arrays and generic collections) and delegates are not written.
			static bool skipped(Type type) {
				if (typeof(Delegate).IsAssignableFrom(type) || typeof(UnityEngine.Object).IsAssignableFrom(type)) return true;
				if (type.IsArray) return skipped(type.GetElementType());
				return type.IsGenericType && type.GetGenericArguments().Any(skipped);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.ValueProvider = new ReflectionValueProvider(member);
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType) {
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				// Objects are made with their parameterless constructor (public or not), else without running a constructor.
				if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) {
					contract.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
				}
				contract.DefaultCreatorNonPublic = false;
				return contract;
			}
		}

		// Dictionaries whose keys are not plain values (structs, classes) are written as a list of key/value pairs.
		class PairListDictionaryConverter : JsonConverter {
			static Type dictionaryInterface(Type t) {
				return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>) ? t : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
			}

			public override bool CanConvert(Type objectType) {
				Type d = dictionaryInterface(objectType);
				if (d == null) return false;
				Type key = d.GetGenericArguments()[0];
				return !(key.IsPrimitive || key.IsEnum || key == typeof(string) || key == typeof(decimal) || key == typeof(Guid) || key == typeof(DateTime));
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
				Type[] args = dictionaryInterface(value.GetType()).GetGenericArguments();
				writer.WriteStartArray();
				foreach (object entry in (IEnumerable)value) {
					Type entryType = entry.GetType();
					writer.WriteStartArray();
					serializer.Serialize(writer, entryType.GetProperty("Key").GetValue(entry, null), args[0]);
					serializer.Serialize(writer, entryType.GetProperty("Value").GetValue(entry, null), args[1]);
					writer.WriteEndArray();
				}
				writer.WriteEndArray();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
				if (reader.TokenType == JsonToken.Null) return null;
				Type[] args = dictionaryInterface(objectType).GetGenericArguments();
				Type concrete = objectType.IsInterface ? typeof(Dictionary<,>).MakeGenericType(args) : objectType;
				object dict = Activator.CreateInstance(concrete);
				MethodInfo add = dictionaryInterface(concrete).GetMethod("Add", args);
				foreach (JArray pair in JArray.Load(reader)) {
					add.Invoke(dict, new[] { pair[0].ToObject(args[0], serializer), pair[1].ToObject(args[1], serializer) });
				}
				return dict;
			}
		}
	}
}

// The game also uses the attribute bare, without a using.
public class SerializeThis : Serialization.SerializeThis { }
