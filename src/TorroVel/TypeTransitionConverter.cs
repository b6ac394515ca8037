using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TorroVel {
	/// <summary>
	/// Reads types that Velrono.HasTypeTransition accepts as the type Velrono.TypeTransition
	/// gives for them.
	/// </summary>
	public class TypeTransitionConverter : JsonConverter {

		public override bool CanConvert(Type objectType)
		{
			return Velrono.HasTypeTransition(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The whole token is buffered so it can be read again through a fresh reader as the
			// mapped type.
			JToken token = JToken.Load(reader);
			using (JTokenReader tokenReader = new JTokenReader(token)) {
				return serializer.Deserialize(tokenReader, Velrono.TypeTransition(objectType));
			}
		}
		
		/// <summary>
		/// With CanWrite false, Json.NET serializes these types itself and never calls WriteJson.
		/// </summary>
		public override bool CanWrite {
			get {
				return false;
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Do nothing here because we're not writing C# objects to JSON
		}
	}
}
