// Stand-in for the Android Native Audio plugin (AndroidNativeAudio): a SoundPool of loaded sound files;
// play and unload report the sound's file name to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidNativeAudio
{
    static Dictionary<int, string> pool;
    static int nextFileId, nextStreamId;


    public static void makePool(int maxStreams = 16)
    {
        if (pool != null) releasePool();
        pool = new Dictionary<int, string>();
        Debug.Log("[AndroidNativeAudio] makePool " + maxStreams);
    }

    public static int load(string audioFile, bool usePersistentDataPath = false, Action<int> callback = null)
    {
        if (pool == null)
        {
            Debug.Log("[AndroidNativeAudio] load " + audioFile + " failed: no pool");
            return -1;
        }
        int id = ++nextFileId;
        pool[id] = audioFile;
        if (callback != null) callback(id);
        return id;
    }

    /// <summary>
    /// Plays no sound and ignores volume, priority, loop and rate, unlike the plugin, which plays
    /// the loaded file through Android's SoundPool; here only a log line and a stream id come back.
    /// </summary>
    public static int play(int fileID, float leftVolume = 1, float rightVolume = -1, int priority = 1, int loop = 0, float rate = 1)
    {
        string file;
        if (pool == null || !pool.TryGetValue(fileID, out file)) return -1;
        Debug.Log("[AndroidNativeAudio] play " + file);
        return ++nextStreamId;
    }

    public static bool unload(int fileID)
    {
        string file;
        if (pool == null || !pool.Remove(fileID, out file)) return false;
        Debug.Log("[AndroidNativeAudio] unload " + file);
        return true;
    }

    public static void releasePool()
    {
        if (pool == null) return;
        pool = null;
        Debug.Log("[AndroidNativeAudio] releasePool");
    }
}
