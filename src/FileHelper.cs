/*
 * Static helpers over System.IO that read and write files as binary-serialized objects, raw bytes
 * or text, plus Unity's persistent-data, temporary-cache and streaming-assets folders as base
 * paths. ReadBytes and ReadText return null for a missing file, while ReadSerialize opens the file
 * directly. The write methods do not create folders, so CreateDirectory can be used first to make
 * sure a file path's parent folder exists. The class keeps no state between calls.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

public class FileHelper{
    
    #region Public Functions

    public static string DataPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }
    public static string CachePath
    {
        get
        {
            return Application.temporaryCachePath;
        }
    }
    public static string StreamAssetPath
    {
        get
        {
            return Application.streamingAssetsPath;
        }
    }
    /// <summary>
    /// Takes a file path, not a folder: Path.GetDirectoryName drops the last segment, so
    /// "a/b/save.dat" ensures "a/b" exists, creating intermediate folders as needed. Returns true
    /// if it already existed, otherwise whether creation succeeded.
    /// </summary>
    public static bool CreateDirectory(string path)
    {
        string directoryName = Path.GetDirectoryName(path);
        if(!Directory.Exists(directoryName))
        {
            DirectoryInfo directoryInfo = Directory.CreateDirectory(directoryName);
            return directoryInfo.Exists;
        }
        return true;
    }
    /// <summary>
    /// Serialize object to disk.
    /// </summary>
    public static void WriteSerialize<T>(string path, T dataSerializable)
    {
        // FileMode.Create truncates an existing file or creates a new one.
        Stream createFile = new FileStream(path, FileMode.Create, FileAccess.Write);

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        // The runtime type of dataSerializable must be marked serializable, or Serialize throws.
        binaryFormatter.Serialize(createFile, dataSerializable);

        // Closing releases the file handle so the same path can be opened again.
        createFile.Close();

        createFile = null;
    }
    /// <summary>
    /// Deserialize object from disk.
    /// </summary>
    public static T ReadSerialize<T>(string path)
    {
        // FileMode.Open throws if the file does not exist, because this method has no existence
        // check.
        Stream readFile = new FileStream(path, FileMode.Open, FileAccess.Read);

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        // The cast throws InvalidCastException if the stored object is not a T.
        T objectToBeDeserialized = (T)binaryFormatter.Deserialize(readFile);

        readFile.Close();

        readFile = null;

        return objectToBeDeserialized;
    }

    public static void WriteBytes(string path,byte[] data) {
        // Overwrites any existing file at path.
        File.WriteAllBytes(path, data);
    }

    public static byte[] ReadBytes(string path)
    {
        // A missing file yields null rather than an exception, so callers must check for null.
        if (File.Exists(path))
        {
            return File.ReadAllBytes(path);
        }
        return null;
    }
    /// <summary>
    /// write data to path,ignore the origin content,create file if file is not exist
    /// </summary>
    public static void WriteText(string path,string data,Encoding encode) {
        // append false replaces the whole file's content.
        StreamWriter fileWriter = new StreamWriter(path,false,encode);
        fileWriter.Write(data);
        fileWriter.Flush();
        fileWriter.Close();
    }
    /// <summary>
    /// append-write data to path,keep the origin,create file if file is not exist
    /// </summary>
    public static void WriteTextAppend(string path, string addData, Encoding encode)
    {
        // append true keeps the existing content and adds to its end.
        StreamWriter fileWriter = new StreamWriter(path, true, encode);
        fileWriter.Write(addData);
        fileWriter.Flush();
        fileWriter.Close();
    }

    public static string ReadText(string path,Encoding encode) {
        string text = null;
        // A missing file returns null, while an existing empty file returns an empty string.
        if (File.Exists(path))
        {
            StreamReader reader = new StreamReader(path, encode);
            text = reader.ReadToEnd();
            reader.Close();
        }
        
        return text;
    }

    #endregion
}
