// Stand-in for UnityEngine.LayerMask (engine not rebuilt): a bit mask of layers and the project's fixed table of layer names.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [Serializable, JsonConverter(typeof(LayerMaskJson))]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        // The project's layers (the engine's tag manager); the start program may read it.
        public static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Exterior", "Untouchables", "Traffic", "", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        };

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(LayerNames, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    // In data files a mask is a plain number; {"m_Bits": n} (the engine's own form) is read too.
    sealed class LayerMaskJson : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(LayerMask);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((LayerMask)value).value);
        public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token is JObject o) token = o["m_Bits"] ?? o["m_Mask"] ?? o["value"];
            return (LayerMask)(token == null || token.Type == JTokenType.Null ? 0 : (int)(long)token);
        }
    }
}
