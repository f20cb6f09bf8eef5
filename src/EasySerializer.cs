/*
 * Converts objects to and from bytes with BinaryFormatter, either in memory or in a file, and
 * gives every formatter the same binder. The binder replaces each stored assembly name with the
 * running assembly's full name, so data written by one build can be read by another as long as the
 * type names still match.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using UnityEngine;

public sealed class VersionDeserializationBinder : SerializationBinder
{
    /// <summary>
    /// When both names are present, the type is looked up only in the executing assembly under the
    /// stored type name, and Type.GetType yields null if it is not there; the method also returns
    /// null when either name is null or empty.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
        {
            Type typeToDeserialize = null;

            assemblyName = Assembly.GetExecutingAssembly().FullName;

            typeToDeserialize = Type.GetType(String.Format("{0}, {1}",
                typeName, assemblyName));

            return typeToDeserialize;
        }

        return null;
    }
}
public class EasySerializer {   
    public static byte[] SerializeObject(object serializableObject)
    {
        SetEnvironmentVariables();
        var bytStream = new MemoryStream();

        var formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        formatter.Serialize(bytStream, serializableObject);

        return bytStream.ToArray();
    }

    public static object DeserializeObject(byte[] bytes)
    {
        SetEnvironmentVariables();
        MemoryStream ms = new MemoryStream(bytes);        

        var formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        var obj = formatter.Deserialize(ms);
        ms.Close();
        return obj;
    }

    public static void SerializeObjectToFile(object serializableObject, string filePath)
    {
        SetEnvironmentVariables();
        // FileMode.Create overwrites any existing file at this path.
        Stream s = File.Open(filePath, FileMode.Create);

        var formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        formatter.Serialize(s, serializableObject);
        s.Close();
    }

    /// <summary>
    /// Returns null for a missing file; read or format errors other than a missing file pass to the
    /// caller.
    /// </summary>
    public static object DeserializeObjectFromFile(string filePath)
    {
        if (!File.Exists(filePath))
            return null;

        SetEnvironmentVariables();

        Stream s = null;
        try
        {
            // The catch also covers the file disappearing between the Exists check and this open.
            s = File.Open(filePath, FileMode.Open);
        }
        catch (FileNotFoundException e)
        {
            Debug.Log(e.Message);
            return null;
        }

        var formatter = new BinaryFormatter();
        formatter.Binder = new VersionDeserializationBinder();
        try
        {
            // The finally block closes the stream whether deserialization returns or throws.
            return formatter.Deserialize(s);
        }
        finally
        {
            s.Close();
        }
    }

    private static void SetEnvironmentVariables()
    {
    }
}
