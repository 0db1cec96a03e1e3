/*
 * Networked player character that shows its owner's Photon nickname and rebuilds the owner's
 * appearance from the player's custom properties. Its chat RPC forwards the message and sending
 * view to the current game mode, cast to IReceivedRPC.
 */
using UnityEngine;
using AdvancedPeopleSystem;
using Photon.Pun;

namespace Quarara.JejuSport
{
    public class JejuPlayerCharacter : Character
    {
        [SerializeField] private CharacterCustomization _characterCustomization;
        [SerializeField] private TMPro.TextMeshPro _nicknameText;

        private PhotonView _photonView;

        [PunRPC]
        private void Chat(string msg)
        {
            (GameModeBase.Instance as IReceivedRPC).OnReceivedChat(_photonView, msg);
        }

        protected override void Awake()
        {
            base.Awake();

            // Cached here because both Start and the chat RPC read it.
            _photonView = GetComponent<PhotonView>();
        }

        private void Start()
        {
            var gender = (string)_photonView.Owner.CustomProperties["gender"];
            var setup = (string)_photonView.Owner.CustomProperties["setup"];

            _nicknameText.text = _photonView.Owner.NickName;
            // Settings are switched by gender first, then the Json setup from the owner's
            // properties is applied on top.
            _characterCustomization.SwitchCharacterSettings(gender);

            CharacterCustomizationSetup
                .Deserialize(setup, CharacterCustomizationSetup.CharacterFileSaveFormat.Json)
                .ApplyToCharacter(_characterCustomization);
        }
    }
}
