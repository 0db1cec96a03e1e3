/*
 * Drives the LanlenixDay scene end to end through the Drive harness. It feeds scripted clicks, key
 * presses, typing and waits, then asserts on active objects, the player's transform, animator
 * parameters, cursor lock and Photon room properties. Each test sets up its own scene, either with
 * Start plus Nickname or with the ToLanlenix and ToChair helpers, so no state carries between
 * tests. Seating is only asserted after ToChair has placed the player at a chair, which is why f
 * is never pressed before it.
 */
using Photon.Pun;
using Quarara;
using Quarara.LanlenixDay;
using UnityEngine;
using Xunit;
using GameplayView = Quarara.LanlenixDay.UI.GameplayView;

namespace Tests
{
    public class LanlenixJobs : Drive
    {
        [Fact]
        public void EntryJoinsTheRoomInPlaceAndSpawnsScaled()
        {
            Start("", "LanlenixDay");
            Assert.True(Active("NicknameView"));
            Nickname("영희");
            Assert.True(Active("LanlenixCharacterSelectView"));
            // The mode is captured before entering so the check after the wait can show that
            // entering keeps the same GameModeBase instance.
            var mode = GameModeBase.Instance;
            Do("click Enter");
            Assert.False(Active("LanlenixCharacterSelectView"));
            Do("wait 3", "lmb");
            Assert.Same(mode, GameModeBase.Instance);
            // The room's custom property m holds the hash of the scene name, the same key and
            // value the room-matching test in Rules seeds its fake rooms with.
            Assert.Equal("LanlenixDay".GetHashCode(), PhotonNetwork.CurrentRoom.CustomProperties["m"]);
            Assert.Equal(Vector3.one * 0.9f, F("Player").transform.localScale);
            Assert.InRange(Pos.x, 2, 4);
            Assert.InRange(Pos.z, -6, -4);
            Assert.True(C<GameplayView>("GameplayView").IsOpen);
            Do("press enter", "type hi", "press enter");
            Assert.Equal("\n<color=#f7ee04>영희 : hi</color>", Text("ChatText"));
        }

        [Fact]
        public void ChairPromptsFacesCameraAndSeats()
        {
            ToLanlenix();
            Assert.True(C<Animator>("SittingNPC").GetBool("Sitting"));
            Assert.Equal("Sitting", C<Animator>("SittingNPC").CurrentState);
            ToChair();
            var chair = C<ChairTrigger>("Chair");
            var prompt = chair.GetComponentInChildren<Canvas>(true).gameObject;
            Assert.True(prompt.activeInHierarchy);
            // Turning the camera away from world forward first gives the facing check meaning: the
            // prompt's parent still matching the camera afterwards shows it follows the camera.
            Do("look 300 -100", "wait 0.1");
            Assert.True((Camera.main.transform.forward - Vector3.forward).magnitude > 0.1f);
            Assert.True((prompt.transform.parent.forward - Camera.main.transform.forward).magnitude < 0.01f);
            Do("press f");
            Assert.Equal(chair.PlayerPosition.position, Pos);
            Assert.True(Anim.GetBool("Sitting") && Active("Zoom") && Active("SittingCamera") && !prompt.activeSelf);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Do("press 1");
            Assert.Equal(0, Anim.GetFloat("Social"));
            // A second f press reverses everything the first one set: the sitting flag, both
            // seated cameras and the confined cursor.
            Do("press f");
            Assert.False(Anim.GetBool("Sitting") || Active("Zoom") || Active("SittingCamera"));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void SeatedZoomAndCancelThenExit()
        {
            ToLanlenix();
            ToChair();
            Do("press f", "click Zoom");
            Assert.True(Pc.UIMode && Active("ZoomCamera") && Active("ZoomCancel") && !Active("DefaultPanel"));
            Do("click ZoomCancel");
            Assert.False(Pc.UIMode || Active("ZoomCamera") || Active("ZoomCancel") || !Active("DefaultPanel"));
            Do("click ExitButton");
            Assert.True(Active("ExitView") && Pc.UIMode);
            Do("click Cancel");
            Assert.False(Active("ExitView") || Pc.UIMode);
            // The OK path of the exit dialog ends with a quit request recorded on Host.
            Do("click ExitButton", "click OK");
            Assert.True(Host.QuitRequested);
        }
    }
}
