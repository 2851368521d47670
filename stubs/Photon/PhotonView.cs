// Stand-in for Photon PUN classic: PhotonView (view ids, RPCs), PhotonStream and PhotonMessageInfo.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
    // As in PUN, a view id is its owner's player id * 1000 plus a number from 1 to 999; scene views
    // have owner 0. Public so that instantiating a copy carries it into the copy's Awake.
    public int viewID;

    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly Dictionary<int, int> lastSubIds = new Dictionary<int, int>();

    public int ownerId { get { return viewID / PhotonNetwork.MAX_VIEW_IDS; } }

    // As in PUN, a view is controlled by the player who instantiated it and a scene view by the
    // master client. Only this client is ever in a room, so in one it controls every view.
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient; } }

    void Awake()
    {
        // A view placed in a scene without an id gets a scene id.
        if (viewID == 0)
        {
            viewID = AllocateViewID(0);
        }
        views[viewID] = this;
    }

    void OnDestroy()
    {
        PhotonView registered;
        if (views.TryGetValue(viewID, out registered) && ReferenceEquals(registered, this))
        {
            views.Remove(viewID);
        }
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        if (views.TryGetValue(viewID, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    internal static int AllocateViewID(int ownerId)
    {
        int last;
        lastSubIds.TryGetValue(ownerId, out last);
        for (int i = 1; i < PhotonNetwork.MAX_VIEW_IDS; i++)
        {
            int subId = (last + i - 1) % (PhotonNetwork.MAX_VIEW_IDS - 1) + 1;
            int id = ownerId * PhotonNetwork.MAX_VIEW_IDS + subId;
            if (Find(id) == null)
            {
                lastSubIds[ownerId] = subId;
                return id;
            }
        }
        throw new InvalidOperationException("PUN: no free view id left for owner " + ownerId);
    }

    internal static void ResetIds()
    {
        views.Clear();
        lastSubIds.Clear();
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("PUN: RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not executed.");
            return;
        }
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                // Comes back from the server like a remote call.
                PhotonServer.Post(() => { if (this != null) ExecuteRpc(methodName, parameters); });
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient)
                {
                    ExecuteRpc(methodName, parameters);
                }
                break;
            // Others and OthersBuffered: nobody else is in the room.
        }
    }

    // Calls the [PunRPC] method of that name whose parameters fit, on each component of this object.
    void ExecuteRpc(string methodName, object[] parameters)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (Type type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && Fits(method, parameters))
                    {
                        method.Invoke(behaviour, parameters);
                        found = true;
                    }
                }
            }
        }
        if (!found)
        {
            Debug.LogError("PUN: no [PunRPC] method \"" + methodName + "\" with fitting parameters on " + gameObject.name);
        }
    }

    static bool Fits(MethodInfo method, object[] parameters)
    {
        ParameterInfo[] declared = method.GetParameters();
        if (declared.Length != parameters.Length)
        {
            return false;
        }
        for (int i = 0; i < declared.Length; i++)
        {
            Type type = declared[i].ParameterType;
            if (parameters[i] == null ? type.IsValueType : !type.IsInstanceOfType(parameters[i]))
            {
                return false;
            }
        }
        return true;
    }
}

// What one side writes, the other reads back in the same order: one queue serves both directions.
public class PhotonStream
{
    readonly Queue<object> data = new Queue<object>();

    public bool isWriting { get; set; }
    public bool isReading { get { return !isWriting; } }
    public int Count { get { return data.Count; } }

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        if (incomingData != null)
        {
            foreach (object item in incomingData)
            {
                data.Enqueue(item);
            }
        }
    }

    public void SendNext(object obj)
    {
        if (!isWriting)
        {
            Debug.LogError("PUN: you cannot write to a PhotonStream that is reading.");
            return;
        }
        data.Enqueue(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            Debug.LogError("PUN: you cannot read from a PhotonStream that is writing.");
            return null;
        }
        if (data.Count == 0)
        {
            Debug.LogError("PUN: read past the end of the PhotonStream.");
            return null;
        }
        return data.Dequeue();
    }
}

// Nothing in it is read by the game; it only has to be passed along.
public struct PhotonMessageInfo
{
}
