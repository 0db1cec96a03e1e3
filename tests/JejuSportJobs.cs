/*
 * Scenario tests that drive the program with Drive's typed commands and then read back the
 * resulting state. Each test reaches its scene through a walkthrough, steps it with key, mouse,
 * click and wait commands, and checks UI objects found by name, the player's position and
 * animator, Photon room and player properties, PlayerPrefs and the loaded scenes. Waits add up, so
 * a check after "wait 0.5" and then "wait 1.3" holds 1.8 s in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedPeopleSystem;
using Photon.Pun;
using Quarara;
using Quarara.JejuSport;
using Quarara.JejuSport.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    public class JejuSportJobs : Drive
    {
        [Fact]
        public void TitleFadesInThenEnterLoadsCharacterScene()
        {
            Start();
            // Start waits for nothing, so the title is still almost transparent; it is about half
            // visible at 0.5 s and fully opaque at 0.5 + 1.3 = 1.8 s.
            Assert.True(Alpha("TitleView") < 0.05f);
            Do("wait 0.5");
            Assert.InRange(Alpha("TitleView"), 0.3f, 0.7f);
            Do("wait 1.3");
            Assert.Equal(1, Alpha("TitleView"));
            // Enter is still hidden at 1.8 s and clickable at 2.1 s, the same wait
            // ToCharacterScene uses.
            Assert.False(Active("Enter"));
            Do("wait 0.3", "click Enter", "wait 0.1");
            Assert.Equal("CharacterScene", SceneName);
        }

        [Fact]
        public void NicknameRegistersAndOpensSelection()
        {
            ToCharacterScene();
            Assert.Equal("닉네임 등록", Text("Title"));
            Assert.True(Active("OneButton"));
            Assert.False(Active("TwoButton"));
            // Apply stays disabled after one character, whose count shows red against 10; the
            // second character enables it, which the click check in Do requires.
            Assert.False(C<Button>("Apply").interactable);
            Do("click NicknameField", "type 철");
            Assert.Equal("<color=#ff2222>1</color>:10", Text("Length"));
            Assert.False(C<Button>("Apply").interactable);
            Do("type 수", "click Apply");
            Assert.Equal("철수", Instance.Nickname);
            Assert.Equal("철수", PhotonNetwork.NickName);
            Assert.False(Active("NicknameView"));
            Assert.True(Active("CharacterSelectView"));
            Assert.Equal("철수", Text("Nickname"));
        }

        [Fact]
        public void GenderSwitchSavesSetupsThatSurviveRestart()
        {
            ToCharacterScene();
            Nickname();
            var model = C<CharacterCustomization>("Model");
            Assert.True(Active("MalePanel") && !Active("FemalePanel"));
            Assert.Equal(("Male", 1), (model.SettingsName, model.Elements["Hair"]));
            ((Dictionary<string, int>)Get(model, "_elements"))["Hair"] = 7;
            Do("click SwitchToFemale");
            Assert.True(Active("FemalePanel") && !Active("MalePanel"));
            Assert.Equal(("Female", 3), (model.SettingsName, model.Elements["Hair"]));
            // Restart keeps PlayerPrefs; the wait and click repeat ToCharacterScene without Start,
            // which would delete them.
            Restart();
            Do("wait 2.1", "click Enter");
            Nickname();
            model = C<CharacterCustomization>("Model");
            // After the restart the female panel is back, and switching to Male restores the Hair
            // 7 written earlier.
            Assert.True(Active("FemalePanel") && !Active("MalePanel"));
            Assert.Equal("Female", model.SettingsName);
            Do("click SwitchToMale");
            Assert.Equal(("Male", 7), (model.SettingsName, model.Elements["Hair"]));
        }

        [Fact]
        public void EnterConnectsLoadsAndJoinsTheScenesRoom()
        {
            ToCharacterScene();
            Nickname();
            // The male setup is saved only once Enter is clicked, and it goes into the player's
            // Photon properties together with the gender.
            Assert.False(PlayerPrefs.HasKey("MaleCustomizationSetup"));
            Do("click Enter");
            Assert.True(PlayerPrefs.HasKey("MaleCustomizationSetup"));
            Assert.Equal("Male", PhotonNetwork.LocalPlayer.CustomProperties["gender"]);
            Assert.Contains("\"Male\"", (string)PhotonNetwork.LocalPlayer.CustomProperties["setup"]);
            Do("wait 0.5");
            Assert.InRange(Alpha("Fade"), 0.3f, 0.7f);
            var states = new HashSet<string>();
            // Samples DebugText once a frame for at most 240 frames while SceneLoader exists;
            // Subset only needs both states to show on some sampled frame.
            for (int i = 0; i < 240 && F("SceneLoader") != null; i++)
            {
                states.Add(Text("DebugText"));
                Host.Frame();
            }
            Assert.Subset(states, new HashSet<string> { "ConnectingToMasterServer", "Joined" });
            Assert.Null(F("SceneLoader"));
            Assert.Equal("Stadium", SceneName);
            Assert.Equal("1.0.0", PhotonNetwork.GameVersion);
            var room = PhotonNetwork.CurrentRoom;
            // String hashes hold only within one process, so both sides here come from this run.
            Assert.Equal("Stadium".GetHashCode(), room.CustomProperties["m"]);
            Assert.Equal(15, room.MaxPlayers);
            Assert.Contains("m", (string[])Get(room, "PropsListedInLobby"));
            Assert.True(GameModeBase.Instance.IsActive);
            Assert.Contains("[Photon] OnConnectedToMaster", Log);
            Assert.Contains("[Photon] OnJoinedRoom", Log);
        }

        [Fact]
        public void PawnSpawnsNearStartWithOwnersLookAndTheHud()
        {
            ToCharacterScene();
            Nickname();
            Do("click SwitchToFemale", "click Enter", "wait 4");
            Assert.InRange(Pos.x, -1, 1);
            Assert.InRange(Pos.z, -1, 1);
            Assert.True(C<PhotonView>("Player").IsMine);
            Assert.True(C<GameplayView>("GameplayView").IsOpen);
            Assert.Equal("철수", Text("Nickname"));
            var model = F("Player").GetComponentInChildren<CharacterCustomization>();
            Assert.Equal(("Female", 3), (model.SettingsName, model.Elements["Hair"]));
            // Turning the view moves the camera off straight ahead, and the Nickname object then
            // points the way the camera does.
            Do("look 300 -100", "wait 0.1");
            var camera = Camera.main.transform.forward;
            Assert.True((camera - Vector3.forward).magnitude > 0.1f);
            Assert.True((F("Nickname").transform.forward - camera).magnitude < 0.01f);
        }

        [Fact]
        public void MovesRelativeToCameraRunsAndStopsForUi()
        {
            ToStadium();
            var p = Pos;
            Do("down w", "wait 1", "up w", "wait 0.5");
            // One second of w plus 0.5 s to stop covers 1.5 to 2.5 units along +z with no sideways
            // drift.
            Assert.InRange(Pos.z - p.z, 1.5f, 2.5f);
            Assert.InRange(Pos.x - p.x, -0.05f, 0.05f);
            p = Pos;
            Do("down shift", "down s", "wait 1", "up s", "up shift", "wait 0.5");
            // Running with shift covers more than 4 units backwards in the same time.
            Assert.True(p.z - Pos.z > 4);
            // After this turn, w moves along +x instead of +z, so movement follows the camera.
            Do("look 900 0");
            p = Pos;
            Do("down w", "wait 1", "up w", "wait 0.5");
            Assert.InRange(Pos.x - p.x, 1.5f, 2.5f);
            Assert.InRange(Pos.z - p.z, -0.1f, 0.1f);
            p = Pos;
            // With alt held, w moves nothing, and once enter opens the chat, d moves nothing
            // either.
            Do("down alt", "down w", "wait 0.5", "up w", "up alt", "press enter", "down d", "wait 0.5", "up d");
            Assert.True((Pos - p).magnitude < 0.01f);
        }

        [Fact]
        public void EmotesSetSocialUntilTheStateEnds()
        {
            ToStadium();
            Do("press 3");
            // Emote 3 sets Social to 3; pressing 5 one second later leaves it at 3, and 2.2 s
            // after the first press it is back to 0.
            Assert.Equal(3, Anim.GetFloat("Social"));
            Do("wait 1", "press 5");
            Assert.Equal(3, Anim.GetFloat("Social"));
            Do("wait 1.2");
            Assert.Equal(0, Anim.GetFloat("Social"));
            // Keys 2 and 4 give no emote while help is open or the chat input has focus; escape
            // closes help in between.
            Do("press f1", "press 2", "press escape", "press enter", "press 4");
            Assert.Equal(0, Anim.GetFloat("Social"));
            Do("click MotionTab", "click Motion5");
            Assert.Equal(5, Anim.GetFloat("Social"));
            Assert.Null(Selected);
        }

        [Fact]
        public void ChatSendsByRpcScrollsAndFades()
        {
            ToStadium();
            Do("wait 6.1");
            Assert.Equal(0, Alpha("Chat"));
            Do("press enter");
            Assert.Equal("ChatInput", Selected.name);
            Assert.Equal(1, Alpha("Chat"));
            // Enter on empty input sends nothing and keeps the input selected, as the type check
            // in Do then requires.
            Do("press enter");
            Assert.Equal("", Text("ChatText"));
            Do("type hi", "press enter");
            Assert.Equal("\n<color=#0000FF>철수 : hi</color>", Text("ChatText"));
            Assert.Null(Selected);
            // Sending colours the line blue with the nickname, drops focus and scrolls the chat to
            // the bottom, normalized position 0.
            Assert.Equal(0, C<ScrollRect>("ChatScroll").verticalNormalizedPosition);
            // The chat stays fully visible 2.9 s after sending and is gone by 5.1 s.
            Do("wait 2.9");
            Assert.Equal(1, Alpha("Chat"));
            Do("wait 2.2");
            Assert.Equal(0, Alpha("Chat"));
        }

        [Fact]
        public void AltFreesTheCursorAndHoldsTheChat()
        {
            ToStadium();
            Do("down alt");
            // Holding alt confines the cursor and keeps the chat visible for the whole 5 s.
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Do("wait 5");
            Assert.Equal(1, Alpha("Chat"));
            Do("up alt");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            // After alt is released the chat stays for 1.9 s and is hidden by 1.9 + 2.2 = 4.1 s.
            Do("wait 1.9");
            Assert.Equal(1, Alpha("Chat"));
            Do("wait 2.2");
            Assert.Equal(0, Alpha("Chat"));
            Do("down alt");
            Assert.Equal(1, Alpha("Chat"));
            Do("focus off");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void F1TogglesHelpAndUiMode()
        {
            ToStadium();
            Do("press f1");
            Assert.True(Active("HelpView") && Pc.UIMode);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Do("press f1");
            Assert.False(Active("HelpView") || Pc.UIMode);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Do("press f1", "press escape");
            Assert.False(Active("HelpView") || Pc.UIMode);
        }

        [Fact]
        public void MuteToggleDrivesTheMixer()
        {
            ToStadium();
            Assert.True(Active("MuteOff") && !Active("MuteOn"));
            Do("click MuteButton");
            // Muting sets the mixer's Master to -80, and unmuting sets it back to 0.
            Assert.Equal(-80, Master);
            Assert.True(Instance.Muted && Active("MuteOn") && !Active("MuteOff"));
            var hud = C<GameplayView>("GameplayView");
            // The muted icons survive closing and reopening the HUD.
            hud.Close();
            hud.Open();
            Assert.True(Active("MuteOn") && !Active("MuteOff"));
            Do("click MuteButton");
            Assert.Equal(0, Master);
            Assert.False(Instance.Muted || Active("MuteOn"));
        }

        [Fact]
        public void ExitViewCancelsToThePreviousModeOrQuits()
        {
            ToStadium();
            Do("click ExitButton");
            Assert.True(Active("ExitView") && Pc.UIMode);
            Do("click Cancel");
            Assert.False(Active("ExitView") || Pc.UIMode);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            // Cancel returns to the mode that was open before Exit; opened from help, UI mode
            // stays on.
            Do("press f1", "click ExitButton", "click Cancel");
            Assert.True(Pc.UIMode);
            Do("click ExitButton", "click OK");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void TabButtonsSwitchTheirViews()
        {
            ToStadium();
            Assert.True(Active("ChatPanel") && !Active("MotionPanel"));
            Assert.False(C<Button>("ChatTab").interactable);
            Do("click MotionTab");
            Assert.True(Active("MotionPanel") && !Active("ChatPanel"));
            Assert.True(C<Button>("ChatTab").interactable && !C<Button>("MotionTab").interactable);
        }

        [Fact]
        public void BillboardToastsZoomsAndSwitchesOff()
        {
            ToStadium();
            var board = C<Collider>("Billboard");
            // The billboard collider starts disabled; walking forward enables it and its Outline
            // while the toast appears.
            Assert.False(board.enabled);
            Do("down w");
            Until(() => Active("ToastMessageView"));
            // Alt and its release start a chat fade that runs while the toast fades.
            Do("up w", "down alt", "up alt");
            Assert.True(board.enabled && C<Outline>("Billboard").enabled);
            Assert.Equal("전체 화면으로 보시려면 ‘F’키를\n누르거나 마우스를 클릭해주세요", Text("Message"));
            // 2.9 s after it appeared the toast is still opaque; at 3.4 s it is partly faded but
            // active, and by 4.6 s it is hidden.
            Do("wait 2.9");
            Assert.Equal(1, Alpha("ToastMessageView"));
            // Alt again stops the chat fade only: the toast goes on fading.
            Do("wait 0.5", "down alt", "up alt");
            Assert.True(Active("ToastMessageView"));
            Assert.InRange(Alpha("ToastMessageView"), 0.5f, 0.8f);
            Do("wait 1.2");
            Assert.False(Active("ToastMessageView"));
            // F opens the billboard camera in UI mode with the HUD hidden, and the zoom view
            // follows 1.1 s later.
            Do("press f");
            Assert.True(Active("BillboardCamera") && Pc.UIMode && !Active("GameplayView"));
            Do("wait 1.1");
            Assert.True(Active("ZoomView"));
            Do("press escape", "wait 1.1");
            Assert.True(Active("GameplayView") && !Active("ZoomView") && !Active("BillboardCamera") && !Pc.UIMode);
            // A click at screen point 960, 820 also opens the billboard camera; ZoomOut and a
            // second f each return to the HUD.
            Do("mouse 960 820", "lmb");
            Assert.True(Active("BillboardCamera"));
            Do("wait 1.1", "click ZoomOut", "wait 1.1", "press f", "wait 1.1", "press f", "wait 1.1");
            Assert.True(Active("GameplayView") && !Active("BillboardCamera"));
            Do("down s", "wait 2", "up s");
            Assert.False(board.enabled || C<Outline>("Billboard").enabled);
            // The second activation toasts again; the third no more.
            foreach (bool toast in new[] { true, false })
            {
                // Each pass walks in, waits 5 s for any toast to end and walks out; only the
                // second approach toasts.
                Do("down w", "wait 2.5", "up w");
                Assert.True(board.enabled);
                Assert.Equal(toast, Active("ToastMessageView"));
                Do("wait 5", "down s", "wait 2", "up s");
            }
        }

        [Fact]
        public void ScheduledStreamShowsInTheWebView()
        {
            var now = DateTime.Now;
            // Three CRLF lines: a start an hour ago and an end an hour ahead, both in the sortable
            // "s" format, then the stream URL, so the stream is live now.
            ToStadium(Serve($"{now.AddHours(-1):s}\r\n{now.AddHours(1):s}\r\nhttps://stream.example/live\r\n"));
            var video = C<VideoPlayer>("Screen");
            Until(() => Active("WebView") || video.isPlaying);
            Assert.True(Active("WebView"));
            Assert.False(video.isPlaying);
            Assert.Equal("https://stream.example/live", C<WebViewClick>("WebView").Url);
        }

        [Fact]
        public void PortalAsksThenTravelsAndSavesTheWayBack()
        {
            ToStadium();
            // Six seconds of a reach the portal, which asks before travelling and switches to UI
            // mode.
            Do("down a", "wait 6", "up a");
            Assert.True(Active("PortalView") && Pc.UIMode);
            Assert.Equal("<color=#ffff00>홍보관1</color> 으로 \n이동 하시겠습니까?", Text("Message"));
            Do("click Cancel");
            Assert.False(Active("PortalView") || Pc.UIMode);
            // Stepping out with d and back with a makes the portal ask again; OK travels and 4 s
            // covers the load.
            Do("down d", "wait 1", "up d", "down a", "wait 1.5", "up a", "click OK", "wait 4");
            Assert.Equal("Exhibit_Hall", SceneName);
            Assert.Equal("Exhibit_Hall".GetHashCode(), PhotonNetwork.CurrentRoom.CustomProperties["m"]);
            Assert.True(C<SocialView>("SocialView").IsOpen);
            Do("down s", "wait 4", "up s");
            Assert.Contains(">스타디움<", Text("Message"));
            Do("click OK", "wait 4");
            Assert.Equal("Stadium", SceneName);
            // The return puts the player at (-7, 0, 0) within 0.05, and SavedPosition is reset to
            // zero afterwards.
            Assert.True((Pos - new Vector3(-7, 0, 0)).magnitude < 0.05f);
            Assert.Equal(Vector3.zero, Instance.SavedPosition);
        }

        [Fact]
        public void InfoDeskColliderFollowsPlayerDistance()
        {
            ToStadium();
            var desk = C<Collider>("InfoDesk");
            Assert.False(desk.enabled);
            Do("down d");
            // Reaching x > 4 and then z > 3.5 brings the player near (5, 0, 5), which enables the
            // desk collider; moving more than 3.5 units from that point disables it again.
            Until(() => Pos.x > 4);
            Do("up d", "down w");
            Until(() => Pos.z > 3.5f);
            Do("up w", "wait 0.5");
            Assert.True(desk.enabled);
            Do("down s");
            Until(() => Vector3.Distance(Pos, new Vector3(5, 0, 5)) > 3.5f);
            Do("up s", "wait 0.5");
            Assert.False(desk.enabled);
        }

        [Fact]
        public void HallChatTurnsUiModeOnAndEscapesTags()
        {
            ToHall();
            Do("press enter");
            Assert.Equal("ChatInput", Selected.name);
            // In the hall, opening the chat also turns UI mode on, and sending turns it off.
            Assert.True(Pc.UIMode);
            Do("type <b>hi", "press enter");
            // A zero-width space after "<" keeps "<b>" from being read as a tag, so it shows as
            // literal text.
            Assert.Equal("\n<color=#0000FF>철수 : <\u200Bb>hi</color>", Text("ChatText"));
            Assert.False(Pc.UIMode);
            Assert.Null(Selected);
        }

        [Fact]
        public void LoadingSceneUnloadsTheRestLoadsTheNextAndFadesOut()
        {
            // The extra arguments start the program in Loading, with CharacterScene as the scene
            // it loads next.
            Start("", "Loading", "CharacterScene");
            Do("wait 0.5");
            Assert.InRange(Alpha("LoadingScene"), 0.3f, 0.7f);
            Do("wait 1");
            // At 1.5 s only Loading is loaded; by 3.5 s CharacterScene is loaded beside it, and
            // IsFinish turns true only once the fade-out ends at 4.5 s.
            Assert.Equal(new[] { "Loading" }, LoadedScenes);
            Do("wait 2");
            Assert.Equal(new[] { "Loading", "CharacterScene" }, LoadedScenes);
            Assert.False(LoadingScene.IsFinish);
            Do("wait 1");
            Assert.Equal(0, Alpha("LoadingScene"));
            Assert.True(LoadingScene.IsFinish);
        }

        /// <summary>
        /// Names of the scenes Host holds, in SceneManager index order.
        /// </summary>
        static string[] LoadedScenes => Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();
    }
}
