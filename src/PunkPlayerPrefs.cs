using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Why we are using a custom PlayerPrefs system with our own save location?
/// ===
/// On switch we need to login to the same account after deleting the game
///
/// On mac we need to be able to save where we want, so we can select where the file is when it makes changes
///
/// </summary>
public static class PunkPlayerPrefs
{
    /// <summary>
    /// Keep a hash of a property for security reasons
    /// </summary>
    static MD5 hasher;
    /// <summary>
    /// Keys are the first four bytes of an MD5 digest of the property name, so two names can
    /// collide and share a slot; the name itself is never stored.
    /// </summary>
    const int KEY_BYTESIZE = 4; // 32bit hash of a property name string
    /// <summary>
    /// Holds every value in memory keyed by hash; ToBytes writes this whole map, so anything set
    /// here is saved on the next Save.
    /// </summary>
    static readonly Dictionary<int, object> Loaded = new Dictionary<int, object>();

    static bool _hasLoaded;
    public const string FileName = "punkplayerprefs.dat";

    /// <summary>
    /// When false every call goes straight to Unity's PlayerPrefs and the save file is neither read
    /// nor written.
    /// </summary>
    static readonly bool UseCustom = true;

    public static void LoadPunkPlayerPrefs()
    {
        Debug.Log("Calling custom player prefs..., hasLoaded: " + _hasLoaded.ToString());
        // Only the first call loads; later calls return early even when the first load failed.
        if (_hasLoaded)
            return;
        Debug.Log("Load custom player prefs...");
        _hasLoaded = true;
        PlatformUtils.LoadFileData(FileName, LoadFromBytes, FailedToLoad);
    }

    private static void FailedToLoad()
    {
        Debug.LogWarning("Failed to load custom player prefs");
        // A failed load leaves an empty map, so every getter returns its default until values are
        // set again.
        Loaded.Clear();
    }

    private static void LoadFromBytes(byte[] data)
    {
        Debug.Log("Loaded Custom prefs: data.length=" + data.Length);
        try
        {
            int idx = 0;
            // Stops once no full key plus at least one type byte remains, so trailing bytes that
            // are too short are ignored.
            while (idx + KEY_BYTESIZE < data.Length)
            {
                int key = BitConverter.ToInt32(data, idx);
                idx += KEY_BYTESIZE;
                if (BytesToObject(data, out object value, ref idx))
                {
                    Loaded[key] = value;
                }
                else
                {
                    Debug.LogError($"Tried to load unknown type for property {key}");
                    // Reading cannot go on past an unknown type byte because its length is
                    // unknown; entries read so far are kept.
                    break;
                }
            }
        }
        catch (ArgumentException e)
        {
            Debug.LogError(e);
        }
        catch (IndexOutOfRangeException e)
        {
            Debug.LogError(e);
        }
    }


    /// <summary>
    /// Sets an int value to the player preferences system
    /// </summary>
    /// <param name="property">The property to save it to, example: 'MOUSE_SENS'</param>
    /// <param name="value">The value you want to save to that property</param>
    public static void SetInt(string property, int value)
    {
        if (UseCustom)
            Loaded[Hash(property)] = value;
        else
            PlayerPrefs.SetInt(property.ToString(), value);
    }

    /// <summary>
    /// Sets a float value to the player preferences system
    /// </summary>
    /// <param name="property">The property to save it to, example: 'MOUSE_SENS'</param>
    /// <param name="value">The value you want to save to that property</param>
    public static void SetFloat(string property, float value)
    {
        if (UseCustom)
            Loaded[Hash(property)] = value;
        else
            PlayerPrefs.SetFloat(property.ToString(), value);
    }

    /// <summary>
    /// Sets a string value to the player preferences system
    /// </summary>
    /// <param name="property">The property to save it to, example: 'MOUSE_SENS'</param>
    /// <param name="value">The value you want to save to that property</param>
    public static void SetString(string property, string value)
    {
        if (UseCustom)
            Loaded[Hash(property)] = value;
        else
            PlayerPrefs.SetString(property.ToString(), value);
    }

    /// <summary>
    /// Gets an int from the player preferences system
    /// </summary>
    /// <param name="property">The property to get it from, example: 'MOUSE_SENS'</param>
    /// <param name="defaultValue">The default value if the player preferences systems does not have the property saved</param>
    public static int GetInt(string property, int defaultValue = 0)
    {
        if (UseCustom)
        {
            if (!Loaded.ContainsKey(Hash(property)))
                return defaultValue;
            // A value stored under another type at a colliding hash throws InvalidCastException
            // here rather than returning the default.
            return (int)Loaded[Hash(property)];
        }
        else
            return PlayerPrefs.GetInt(property.ToString(), defaultValue);
    }

    /// <summary>
    /// Gets a string from the player preferences system
    /// </summary>
    /// <param name="property">The property to get it from, example: 'MOUSE_SENS'</param>
    /// <param name="defaultValue">The default value if the player preferences systems does not have the property saved</param>
    public static string GetString(string property, string defaultValue)
    {
        if (UseCustom)
        {
            if (!Loaded.ContainsKey(Hash(property)))
                return defaultValue;
            return (string)Loaded[Hash(property)];
        }
        else
            return PlayerPrefs.GetString(property.ToString(), defaultValue);
    }

    /// <summary>
    /// Gets a float from the player preferences system
    /// </summary>
    /// <param name="property">The property to get it from, example: 'MOUSE_SENS'</param>
    /// <param name="defaultValue">The default value if the player preferences systems does not have the property saved</param>
    public static float GetFloat(string property, float defaultValue = 0.0F)
    {
        if (UseCustom)
        {
            if (!Loaded.ContainsKey(Hash(property)))
                return defaultValue;
            return (float)Loaded[Hash(property)];
        }
        else
            return PlayerPrefs.GetFloat(property.ToString(), defaultValue);
    }

    /// <summary>
    /// Checks if the player preferences system has a key called
    /// </summary>
    /// <param name="property">The property to get it from, example: 'MOUSE_SENS'</param>
    public static bool HasKey(string property)
    {
        if (UseCustom)
            return Loaded.ContainsKey(Hash(property));
        else
            return PlayerPrefs.HasKey(property.ToString());
    }

    public static void Save(Action onComplete = null)
    {
        if (UseCustom)
        {
            // ToBytes runs now, so values set while the write is in progress go into the next
            // Save, not this one.
            PlatformUtils.SaveFileData(ToBytes(), FileName, b =>
            {
                Debug.Log(b ? "Saved customPlayerPrefs" : "FAILED TO SAVE CUSTOM PLAYER PREFS");
                onComplete?.Invoke();
            });
        }
        else
            PlayerPrefs.Save();
    }


    private static byte[] ToBytes()
    {
        var data = new List<byte>();
        foreach (var kvp in Loaded)
        {
            // store key
            data.AddRange(BitConverter.GetBytes(kvp.Key));
            // store value
            SaveObjToBytes(data, kvp.Value);
        }

        return data.ToArray();
    }

    public static void SaveObjToBytes(List<byte> data, object obj)
    {
        if (obj == null)
        {
            data.Add((byte)EType.NULL);
        }
        else if (obj is int)
        {
            data.Add((byte)EType.INT);
            data.AddRange(BitConverter.GetBytes((int)obj));
        }
        else if (obj is string)
        {
            data.Add((byte)EType.STRING);
            // The length is the UTF-16 byte count cast to short, two bytes per character; "abc"
            // writes 6 followed by six bytes.
            data.AddRange(BitConverter.GetBytes((short)Encoding.Unicode.GetByteCount((string)obj)));
            data.AddRange(Encoding.Unicode.GetBytes((string)obj));
        }
        else if (obj is float)
        {
            data.Add((byte)EType.FLOAT);
            data.AddRange(BitConverter.GetBytes((float)obj));
        }
        else if (obj is bool)
        {
            data.Add((byte)EType.BOOL);
            data.AddRange(BitConverter.GetBytes((bool)obj));
        }
        else
        {
            Debug.LogWarning("Saving unknown gamesetting type");
            // Only the type byte is written, so on load this entry comes back as null.
            data.Add((byte)EType.UNKNOWN);
        }
    }


    public static bool BytesToObject(byte[] data, out object result, ref int index)
    {
        // Layout per value is one type byte and then its payload: INT and FLOAT take 4 bytes, BOOL
        // 1, STRING a 2-byte length and then its bytes.
        var type = (EType)data[index++];
        bool success = true;
        result = null;
        switch (type)
        {
            case EType.NULL:
                result = null;
                break;
            case EType.INT:
                result = BitConverter.ToInt32(data, index);
                index += 4;
                break;
            case EType.STRING:
                var count = BitConverter.ToInt16(data, index);
                index += 2;
                result = Encoding.Unicode.GetString(data, index, count);
                index += count;
                break;
            case EType.FLOAT:
                result = BitConverter.ToSingle(data, index);
                index += 4;
                break;
            case EType.BOOL:
                result = BitConverter.ToBoolean(data, index);
                index += 1;
                break;
            case EType.UNKNOWN:
                break;
            default:
                Debug.LogError($"Tried to load unknown type {(byte)type}");
                success = false;
                break;
        }

        return success;
    }


    /// <summary>
    /// These byte values are stored in the file; renumbering them makes existing saves unreadable.
    /// </summary>
    enum EType
    {
        NULL = 1,
        INT,
        STRING,
        FLOAT,
        BOOL,
        UNKNOWN = 255,
    }

    static int Hash(string key)
    {
        if (hasher == null)
            hasher = MD5.Create();
        // Takes the first four digest bytes in machine byte order, the same order the file uses
        // for keys.
        return BitConverter.ToInt32(hasher.ComputeHash(Encoding.UTF8.GetBytes(key)), 0);
    }
}
