// Stand-in for NativeGallery (mobile gallery plugin): the gallery is a folder under Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaSaveCallback(string error);
    public delegate void MediaPickCallback(string path);

    // Host side: the file the user picks next (null = the user cancels), and the last file saved.
    public static string NextPickedPath;
    public static string LastSavedPath;

    static NativeGallery()
    {
        EngineHost.Cleared += () => { NextPickedPath = null; LastSavedPath = null; };
    }

    public static string GalleryPath
    {
        get { return Path.Combine(Application.persistentDataPath, "Gallery"); }
    }

    // {0} in the file name becomes the first free number.
    public static void SaveImageToGallery(byte[] mediaBytes, string album, string filenameFormatted, MediaSaveCallback callback)
    {
        string dir = Path.Combine(GalleryPath, album);
        Directory.CreateDirectory(dir);
        string path;
        int n = 1;
        do path = Path.Combine(dir, string.Format(filenameFormatted, n++));
        while (File.Exists(path));
        File.WriteAllBytes(path, mediaBytes);
        LastSavedPath = path;
        if (callback != null) callback(null);
    }

    public static void GetImageFromGallery(MediaPickCallback callback, string title, string mime)
    {
        string path = NextPickedPath;
        NextPickedPath = null;
        if (callback != null) callback(path != null && File.Exists(path) ? path : null);
    }
}
