/*
 * Character creation screen that shows the nickname and switches between the male and female
 * customization panels. On Enter it stores the chosen setup, publishes it to Photon and joins the
 * room for the next scene. Each gender's setup is kept on the shared game instance, so switching
 * gender saves the current look and restores the other gender's look. OnInitialize wires up the
 * button and panel events and applies the stored gender.
 */
using AdvancedPeopleSystem;
using ExitGames.Client.Photon;
using Photon.Pun;
using Quarara.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Quarara.JejuSport.UI
{
    public class CharacterSelectView : UIView
    {
        [SerializeField]
        private TMP_Text _nicknameText;

        [SerializeField]
        private CharacterCustomization _characterCustomization;
        [SerializeField]
        private CustomizingPanel _malePanelUI;
        [SerializeField]
        private CustomizingPanel _femalePanelUI;
            
        [SerializeField]
        private Button _enterButton;

        [SerializeField]
        private string _nextSceneName;

        /// <summary>
        /// Subclasses can override this to change what follows publishing the character; by default
        /// it joins the room for _nextSceneName.
        /// </summary>
        protected virtual void OnClickEnterEvent()
        {
            GameInstance<JejuSportGameInstance>.Instance.JoinRoom(_nextSceneName);
        }
        
        /// <summary>
        /// name is the gender being switched to, so the setup currently on screen is saved into the
        /// other gender's slot. For example, choosing "Male" stores it as the female setup. Any
        /// value other than "Male" is treated as female.
        /// </summary>
        private void OnSwitchCharacterSettings(string name)
        {
            if (name == "Male")
            {
                GameInstance<JejuSportGameInstance>.Instance.FemaleCustomizationSetup = _characterCustomization.GetSetup();
            }
            else
            {
                GameInstance<JejuSportGameInstance>.Instance.MaleCustomizationSetup = _characterCustomization.GetSetup();
            }

            GameInstance<JejuSportGameInstance>.Instance.Gender = name;
            UpdateGender();
        }

        private void UpdateGender()
        {
            // The model is switched first; the stored setup for that gender is then applied, and
            // only that gender's panel is left visible.
            _characterCustomization.SwitchCharacterSettings(GameInstance<JejuSportGameInstance>.Instance.Gender);
            
            if (GameInstance<JejuSportGameInstance>.Instance.Gender == "Male")
            {
                GameInstance<JejuSportGameInstance>.Instance.MaleCustomizationSetup.ApplyToCharacter(_characterCustomization);
                _malePanelUI.gameObject.SetActive(true);
                _femalePanelUI.gameObject.SetActive(false);
            }
            else
            {
                GameInstance<JejuSportGameInstance>.Instance.FemaleCustomizationSetup.ApplyToCharacter(_characterCustomization);
                _malePanelUI.gameObject.SetActive(false);
                _femalePanelUI.gameObject.SetActive(true);
            }
        }

        private void OnClickEnter()
        {
            // 변경됬으면적용
            CharacterCustomizationSetup setup = _characterCustomization.GetSetup();
            if (GameInstance<JejuSportGameInstance>.Instance.Gender == "Male")
            {
                GameInstance<JejuSportGameInstance>.Instance.MaleCustomizationSetup = setup;
            }
            else
            {
                GameInstance<JejuSportGameInstance>.Instance.FemaleCustomizationSetup = setup;
            }
            
            // 포톤 저장
            Hashtable hashTable = new Hashtable()
            {
                { "gender", GameInstance<JejuSportGameInstance>.Instance.Gender },
                { "setup", setup.Serialize() },
            };
            // Gender and the serialized setup are published as player custom properties under
            // "gender" and "setup", and the nickname is set before the room join starts.
            PhotonNetwork.SetPlayerCustomProperties(hashTable);
            PhotonNetwork.NickName = GameInstance<JejuSportGameInstance>.Instance.Nickname;
            OnClickEnterEvent();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _enterButton.onClick.AddListener(OnClickEnter);

            _malePanelUI.OnSwitchCharacterSettings.AddListener(OnSwitchCharacterSettings);
            _femalePanelUI.OnSwitchCharacterSettings.AddListener(OnSwitchCharacterSettings);

            _nicknameText.text = GameInstance<JejuSportGameInstance>.Instance.Nickname;
            
            // Applies the stored gender so the model and panel match the game instance when the
            // view is first shown.
            UpdateGender();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
        }
    }
}
