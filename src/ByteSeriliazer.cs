/*
 * Converts values to and from byte arrays with BinaryFormatter, plus a plain serializable vector
 * type that carries Unity vectors, which are not marked serializable themselves. Serializing
 * accepts any graph the formatter can write, while deserializing routes every type name in the
 * stream through a binder that admits only a fixed set of kinds. The binder rejects a type by
 * throwing, and Deseriliaze catches that and any other failure, so the caller receives default(T)
 * rather than an exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class ByteSeriliazer
{
	/// <summary>
	/// Holds up to four components so a single dictionary type can store Vector2, Vector3 and
	/// Vector4 values; unused components are zero, and converting back simply drops them, e.g. a
	/// Vector2 (1, 2) becomes (1, 2, 0, 0) and returns as (1, 2).
	/// </summary>
	[Serializable]
	public struct Vector
	{
		public float x;

		public float y;

		public float z;

		public float w;

		public Vector(Vector2 v)
		{
			x = v.x;
			y = v.y;
			z = 0f;
			w = 0f;
		}

		public Vector(Vector3 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
			w = 0f;
		}

		public Vector(Vector4 v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
			w = v.w;
		}

		public Vector2 AsVector2()
		{
			return new Vector2(x, y);
		}

		public Vector3 AsVector3()
		{
			return new Vector3(x, y, z);
		}

		public Vector4 AsVector4()
		{
			return new Vector4(x, y, z, w);
		}
	}

	/// <summary>
	/// Resolves each assembly-qualified name from the stream and throws unless IsAllowed accepts
	/// it; a name that cannot be resolved (GetType returns null) is rejected the same way.
	/// </summary>
	private sealed class AllowedTypesBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Type not allowed: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Recursive check: arrays are judged by their element type, and generics require every
		/// type argument to pass before the definition itself is tested.
		/// </summary>
		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
			{
				return true;
			}
			if (type.IsGenericType)
			{
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument))
					{
						return false;
					}
				}
				Type definition = type.GetGenericTypeDefinition();
				// Any generic collection from System.Collections.Generic passes once its arguments
				// pass, e.g. Dictionary<string, EditableFieldGroup[]> passes because string, the
				// array's element type and the dictionary definition each pass.
				if (definition == typeof(Nullable<>) || definition.Namespace == "System.Collections.Generic")
				{
					return true;
				}
				return definition.Assembly == typeof(ByteSeriliazer).Assembly;
			}
			if (type.Assembly == typeof(ByteSeriliazer).Assembly)
			{
				return true;
			}
			// Outside primitives, enums, the listed system types and this assembly, only value
			// types in the UnityEngine namespace are accepted, so Unity classes and all other
			// reference types are refused.
			return type.IsValueType && type.Namespace == "UnityEngine";
		}
	}

	public static byte[] Seriliaze<T>(T obj)
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		MemoryStream memoryStream = new MemoryStream();
		binaryFormatter.Serialize(memoryStream, obj);
		return memoryStream.ToArray();
	}

	/// <summary>
	/// Every failure, whether a refused type, a corrupt stream or a cast to the wrong T, is
	/// swallowed and returns default(T), which is null for class types.
	/// </summary>
	public static T Deseriliaze<T>(byte[] bytes)
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new AllowedTypesBinder();
		MemoryStream memoryStream = new MemoryStream(bytes);
		memoryStream.Position = 0L;
		try
		{
			return (T)binaryFormatter.Deserialize(memoryStream);
		}
		catch
		{
			return default(T);
		}
	}
}
