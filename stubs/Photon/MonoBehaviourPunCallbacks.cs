// Stand-in for Photon PUN 2 (Photon.Pun): MonoBehaviourPunCallbacks, which receives the client's callbacks while enabled.
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }
}
