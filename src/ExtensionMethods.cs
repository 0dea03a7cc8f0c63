using UnityEngine;

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Define the common funcions the GameObjects
/// </summary>
[System.Serializable]
public static class ExtensionMethods
{
	/// <summary>
	/// Generate the deepClone of an object
	/// </summary>
	/// <param name="source">Object.</param>
	/// <typeparam name="T">Type object.</typeparam>
	public static T DeepClone<T>(this T source)
	{
		// Checks only the static type T, so fields that cannot be serialized still make Serialize
		// throw.
		if (!typeof(T).IsSerializable)
		{
			throw new ArgumentException("The type must be serializable.", "source");
		}
		// Null returns default(T) without serializing.
		if (object.ReferenceEquals(source, null))
		{
			return default(T);
		}
		
		// The round trip yields a new object graph that shares no references with source.
		IFormatter formatter = new BinaryFormatter();
		Stream stream = new MemoryStream();
		using (stream)
		{
			formatter.Serialize(stream, source);
			stream.Seek(0, SeekOrigin.Begin);
			return (T)formatter.Deserialize(stream);
		}
	}
}
