/*
 * Holds player data that outlives scenes: the nickname, pushed to Photon each time it is set, and
 * the chosen gender and the male and female character customizations, each saved to PlayerPrefs
 * when set, with the setups stored as JSON. Awake loads the data from PlayerPrefs or, when a key
 * is absent, from the default_male and default_female text resources. It also mutes master audio
 * through an AudioMixer and supplies the Photon game version and the room size.
 */
using Quarara.LanlenixDay;

using Photon.Pun;

using AdvancedPeopleSystem;

using UnityEngine;
using UnityEngine.Audio;
using static AdvancedPeopleSystem.CharacterCustomizationSetup;

namespace Quarara.JejuSport
{
    public class JejuSportGameInstance : GameInstance<JejuSportGameInstance>
    {
        public AudioMixer AudioMixer;

        [SerializeField] private string _photonGameVersion = "1.0.0";
        public string PhotonGameVersion => _photonGameVersion;
        /// <summary>
        /// Fixed room capacity of 15 players.
        /// </summary>
        public int PhotonMaxPlayer => 15;

        /// <summary>
        /// Zero means no saved position; MultiplayGameMode reads it once and then resets it to
        /// zero.
        /// </summary>
        public Vector3 SavedPosition = Vector3.zero;
        private bool _isMute;

        private string _nickname;
        /// <summary>
        /// Setting it also sets PhotonNetwork.NickName; it is not saved to PlayerPrefs and starts
        /// empty each run.
        /// </summary>
        public string Nickname
        {
            get => _nickname;
            set
            {
                _nickname = value;
                PhotonNetwork.NickName = _nickname;
            }
        }
        private string _gender;
        public string Gender
        {
            get => _gender;
            set
            {
                _gender = value;
                PlayerPrefs.SetString("Gender", _gender);
            }
        }

        private CharacterCustomizationSetup _maleCustomizationSetup;
        /// <summary>
        /// Each set serializes the whole setup to JSON and stores it in PlayerPrefs under its own
        /// key.
        /// </summary>
        public CharacterCustomizationSetup MaleCustomizationSetup
        {
            get => _maleCustomizationSetup;
            set
            {
                _maleCustomizationSetup = value;
                PlayerPrefs.SetString("MaleCustomizationSetup", _maleCustomizationSetup.Serialize(CharacterFileSaveFormat.Json));
            }
        }

        private CharacterCustomizationSetup _femaleCustomizationSetup;
        public CharacterCustomizationSetup FemaleCustomizationSetup
        {
            get => _femaleCustomizationSetup;
            set
            {
                _femaleCustomizationSetup = value;
                PlayerPrefs.SetString("FemaleCustomizationSetup", _femaleCustomizationSetup.Serialize(CharacterFileSaveFormat.Json));
            }
        }

        public void SetAudioMuted(bool muted)
        {
            // -80 dB silences the Master group and 0 dB restores full level; ChangedAudioMute
            // subscribers are told afterwards.
            AudioMixer.SetFloat("Master", muted? -80f : 0f);
            ChangedAudioMute?.Invoke(muted);
        }

        public bool Muted
        {
            get
            {
                float volume;
                AudioMixer.GetFloat("Master", out volume);
                // Reads the mixer back, so it also reflects other code setting Master to -80 or
                // below.
                return volume <= -80f;
            }
        }
        public event System.Action<bool> ChangedAudioMute;

        public virtual void JoinRoom(string sceneName)
        {
            SceneLoader.Instance.JoinRoom(sceneName);
        }

        protected override void Awake()
        {
            base.Awake();
            InitUserData();
        }

        private void InitUserData()
        {
            _nickname = "";
            // Defaults to Male when nothing was saved.
            _gender = PlayerPrefs.HasKey("Gender") ? PlayerPrefs.GetString("Gender") :  "Male";
            // A saved setup takes precedence over the bundled default resource.
            string maleSetup = PlayerPrefs.HasKey("MaleCustomizationSetup") ? PlayerPrefs.GetString("MaleCustomizationSetup") : Resources.Load<TextAsset>("default_male").ToString();
            _maleCustomizationSetup = CharacterCustomizationSetup.Deserialize(maleSetup, CharacterFileSaveFormat.Json);

            string femaleSetup = PlayerPrefs.HasKey("FemaleCustomizationSetup") ? PlayerPrefs.GetString("FemaleCustomizationSetup") : Resources.Load<TextAsset>("default_female").ToString();
            _femaleCustomizationSetup = CharacterCustomizationSetup.Deserialize(femaleSetup, CharacterFileSaveFormat.Json);
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBeforeSceneLoad()
        {
        }
    }
}
