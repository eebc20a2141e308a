// Stand-in for the sound engine (host): keeps the events playing, by playing id.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public static readonly Dictionary<uint, (string eventName, GameObject gameObject)> playing = new Dictionary<uint, (string, GameObject)>();
    static uint lastId;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        playing[++lastId] = (eventName, gameObject);
        return lastId;
    }

    public static void StopPlayingID(uint playingId) => playing.Remove(playingId);
}
