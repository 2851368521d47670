// Stand-in for the Photon server and PUN's dispatch loop: the rooms of an in-process server, and its
// answers delivered to this client a frame later from a hidden object's Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonServer
{
    // Stand-in control: while set, every connect attempt fails with this cause.
    public static DisconnectCause? ConnectFailure;

    internal static readonly List<Room> rooms = new List<Room>();

    struct Pending
    {
        public int frame;
        public Action action;
    }

    static readonly List<Pending> pending = new List<Pending>();
    static PhotonHandler handler;

    internal static Room FindRoom(string name)
    {
        return rooms.FirstOrDefault(r => r.Name == name);
    }

    // Queues an answer for the next frame; the dispatcher is made again if it has been destroyed.
    internal static void Post(Action action)
    {
        if (handler == null)
        {
            GameObject dispatcher = new GameObject("PhotonMono");
            handler = dispatcher.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(dispatcher);
        }
        pending.Add(new Pending { frame = Time.frameCount, action = action });
    }

    internal static void DropPending()
    {
        pending.Clear();
    }

    // Runs what was queued before this frame; what the callbacks queue waits for the next.
    internal static void Dispatch()
    {
        int frame = Time.frameCount;
        while (pending.Count > 0 && pending[0].frame < frame)
        {
            Action action = pending[0].action;
            pending.RemoveAt(0);
            action();
        }
    }

    internal static void Fire(string callback, Action<Photon.PunBehaviour> call)
    {
        if (PhotonNetwork.logLevel >= PhotonLogLevel.Informational)
        {
            Debug.Log("PUN: " + callback);
        }
        foreach (Photon.PunBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            call(behaviour);
        }
    }

    // Stand-in entry point for tests: an empty server and a new, disconnected client.
    public static void Reset()
    {
        ConnectFailure = null;
        rooms.Clear();
        pending.Clear();
        PhotonNetwork.ResetClient();
        PhotonView.ResetIds();
    }
}

class PhotonHandler : MonoBehaviour
{
    void Update()
    {
        PhotonServer.Dispatch();
    }
}
