using UnityEngine;

namespace Quarara.JejuSport
{
    /// <summary>
    /// ChairTrigger maps IsActivated and SetActive to its prompt canvas. OnDeselect follows a
    /// successful OnSelect.
    /// </summary>
    public interface IInteractable
    {
        InteractionType GetInteractionType();
        ActivationType GetActivationType();

        bool IsActivated();
        void SetActive(bool isActive);

        bool OnSelect(PlayerController controller);
        void OnDeselect();
    }

    /// <summary>
    /// LanlenixGameMode forwards chat through this to its ReceivedChat event.
    /// </summary>
    public interface IReceivedRPC
    {
        void OnReceivedChat(Photon.Pun.PhotonView view, string msg);
    }

    public enum ActivationType
    {
        /// <summary>
        /// 자신만 상호작용 가능
        /// </summary>
        Self,
        /// <summary>
        /// 상호작용 영역에 들어오면 됨
        /// </summary>
        Trigger
    }

    public enum InteractionType
    {
        RaycastHit,
        HotKey_F
    }
}
