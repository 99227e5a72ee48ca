using System;
using System.IO;
using UnityEngine;

/// <summary>
/// This contains platform specific code for saving and loading files.
/// </summary>
public static class PlatformUtils
{
    public const int BetaID = 324480;

    public static string DefaultUserName
    {
        get { return "DefaultUserName"; }
    }

    /// <summary>
    /// Shipping builds without a GlobalMenu scene count as convention builds unless set by hand.
    /// </summary>
    public static bool ConventionSettings
    {
        get
        {
            if (_conventionSettingsOverride == null)
            {
                //Check for a GlobalMenu scene in the build, if none is found this is a build setup for conventions.
                return !Application.CanStreamedLevelBeLoaded("GlobalMenu");
            }
            // Once set, the override wins until the process restarts; there is no way to clear it.
            return _conventionSettingsOverride.Value;
        }
        set
        {
            _conventionSettingsOverride = value;
        }
    }

    static bool _usingSteam;
    public static bool NinOnline;
    static bool? _conventionSettingsOverride;

    /// <summary>
    /// Reads the whole file at once; a missing file calls onLoadFail if given, otherwise does
    /// nothing.
    /// </summary>
    public static void LoadFileData(string fileName, Action<byte[]> onLoadSuccess, Action onLoadFail = null)
    {
        if (!File.Exists(fileName))
        {
            if (onLoadFail != null)
                onLoadFail();
            return;
        }

        Debug.Log("Loading non-steam file " + fileName);
        FileStream fs = File.OpenRead(fileName);
        byte[] rawData = new byte[fs.Length];
        // Read may return fewer bytes than asked and the count is not checked; files over 2 GB
        // overflow the int cast.
        fs.Read(rawData, 0, (int)fs.Length);
        // Not in a using block, so the stream stays open if Read throws.
        fs.Close();
        onLoadSuccess(rawData);
    }

    public static void LogVerbose(string msg)
    {
        Debug.Log(msg);
    }

    public static void LogVeryVerbose(string msg)
    {
        Debug.Log(msg);
    }

    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void SaveFileData(byte[] byteArray, string fileName, Action<bool> onComplete = null)
    {
        Debug.Log("Saving non-steam file " + fileName);
        // File.Create truncates any existing file; a failed write still closes the stream and
        // gives onComplete false.
        bool saved = true;
        try
        {
            using (FileStream fs = File.Create(fileName))
                fs.Write(byteArray, 0, byteArray.Length);
        }
        catch (IOException)
        {
            saved = false;
        }
        if (onComplete != null)
            onComplete(saved);
    }
}
