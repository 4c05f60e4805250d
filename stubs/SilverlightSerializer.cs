// Stand-in for SilverlightSerializer (namespace Serialization), which no registry serves. It hands
// the work to Newtonsoft.Json: members marked DoNotSerialize are left out, and every value is
// written with its type, so it comes back as its own type, a Guid as a Guid and a double as a double.
using System;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DoNotSerialize : Attribute
    {
    }

    public static class SilverlightSerializer
    {
        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ContractResolver = new SerializableMembersResolver()
        });

        public static byte[] Serialize(object item)
        {
            var envelope = new JObject(
                new JProperty("type", item.GetType().AssemblyQualifiedName),
                new JProperty("value", JToken.FromObject(item, Serializer)));
            return Encoding.UTF8.GetBytes(envelope.ToString(Formatting.None));
        }

        public static object Deserialize(byte[] data)
        {
            var envelope = JObject.Parse(Encoding.UTF8.GetString(data));
            return envelope["value"].ToObject(Type.GetType((string)envelope["type"], true), Serializer);
        }

        class SerializableMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= member.IsDefined(typeof(DoNotSerialize), true);
                return property;
            }
        }
    }
}
