/*
 * Covers framework rules and scene behaviour: lifecycle guards on GameModeBase, SceneService and
 * UIView, lookups in SceneUI and TabController, input widgets, portals, chairs, the billboard
 * video fallback, room matching, player movement and chat escaping. The Counting types below
 * subclass the framework bases and count each lifecycle hook, so tests can assert exact call
 * counts after repeated or out-of-order calls. The Derived types add nothing and exist so lookups
 * by base type can be shown to return subclasses. Tests either build objects directly after
 * Host.Reset, using Make and Build.Set to inject private serialized fields by name, or load a real
 * scene through Start and the To helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using Photon.Pun;
using Photon.Realtime;
using Quarara;
using Quarara.JejuSport;
using Quarara.JejuSport.UI;
using Quarara.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Tests
{
    /// <summary>
    /// Each hook only increments its counter, so the totals show how many times the base class
    /// actually invoked the hook, not how many times its public methods were called.
    /// </summary>
    public class CountingService : SceneService
    {
        public int Inits, Activations, Deactivations, Deinits;
        protected override void OnInitialize() => Inits++;
        protected override void OnActivate() => Activations++;
        protected override void OnDeactivate() => Deactivations++;
        protected override void OnDeinitialize() => Deinits++;
    }

    /// <summary>
    /// Empty subclass, used to show that GetService for CountingService returns an instance of a
    /// derived type.
    /// </summary>
    public class DerivedService : CountingService { }

    /// <summary>
    /// Counts deactivations but still calls the base, so the mode's own deactivation work keeps
    /// running and the service counts stay meaningful.
    /// </summary>
    public class CountingMode : GameModeBase
    {
        public int Deactivations;
        protected override void OnDeactivate() { Deactivations++; base.OnDeactivate(); }
    }

    /// <summary>
    /// InitializedBeforeOpen records whether OnInitialize had already run at the moment OnOpen
    /// fired, which shows that Open initializes a view first.
    /// </summary>
    public class CountingView : UIView
    {
        public int Opens, Closes;
        public bool InitializedBeforeOpen;
        bool _initialized;
        protected override void OnInitialize() => _initialized = true;
        protected override void OnOpen() { Opens++; InitializedBeforeOpen = _initialized; }
        protected override void OnClose() => Closes++;
    }

    /// <summary>
    /// Empty subclass, used to show that SceneUI.Get and Open resolve a view through its base type.
    /// </summary>
    public class DerivedView : CountingView { }

    public class Rules : Drive
    {
        [Fact]
        public void InputWidgetRangeUnchangedTextAndStateEvent()
        {
            ToCharacterScene();
            var widget = C<InputWidget>("NicknameInput");
            var states = new List<bool>();
            widget.OnStateChanged.AddListener(states.Add);
            var apply = C<Button>("Apply");
            Do("click NicknameField", "type a");
            // With one character the count uses one colour tag and with two another.
            // OnStateChanged stays silent because nothing has completed yet.
            Assert.Equal("<color=#ff2222>1</color>:10", Text("Length"));
            Assert.Empty(states);
            Do("type b");
            Assert.Equal("<color=#ffffff>2</color>:10", Text("Length"));
            Do("type cdefghij");
            // Reaching ten characters raises the state event once with true. The eleventh goes
            // past the limit, so the event fires false and Apply is disabled again.
            Assert.Equal(new[] { true }, states);
            Assert.True(apply.interactable && widget.IsCompleted);
            Do("type k");
            Assert.Equal("<color=#ff2222>11</color>:10", Text("Length"));
            Assert.Equal(new[] { true, false }, states);
            Assert.False(apply.interactable || widget.IsCompleted);
        }

        [Fact]
        public void NicknameViewRenamesOnlyToAChangedName()
        {
            ToCharacterScene();
            Nickname();
            // Renaming: the field holds the nickname already, and apply waits for a change to it.
            GameModeBase.Instance.SceneUI.Open<NicknameView>();
            Assert.Equal("닉네임 변경", Text("Title"));
            Assert.True(Active("TwoButton") && !Active("OneButton"));
            Assert.Equal("철수", C<TMP_InputField>("NicknameField").text);
            Assert.False(C<InputWidget>("NicknameInput").IsCompleted || C<Button>("Apply").interactable);
            // Appending one character makes the name differ from the stored one, and that change
            // is what lets Apply go through.
            Do("click NicknameField", "type a", "click Apply");
            Assert.Equal("철수a", Instance.Nickname);
        }

        [Fact]
        public void TabControllerSelectsOneActiveTabByIndex()
        {
            Host.Reset();
            var tabs = Make<TabController>();
            var views = new[] { new GameObject("V0"), new GameObject("V1"), new GameObject("V2") };
            var buttons = views.Select((view, i) =>
            {
                // Each button is made inactive, given its view, then activated, so its view is
                // already in place when it activates.
                var button = Make<TabButton>(tabs.gameObject, false);
                Build.Set(button, "_tabView", view);
                button.gameObject.SetActive(true);
                return button;
            }).ToArray();
            // No view is shown until some tab is selected.
            Assert.DoesNotContain(views, v => v.activeSelf);
            Assert.Same(buttons[0], tabs.SelectTab(0));
            // Index 3 is past the three buttons, so SelectTab returns null and the earlier
            // selection stays, as the next assertion shows.
            Assert.Null(tabs.SelectTab(3));
            Assert.Equal(new[] { true, false, false }, views.Select(v => v.activeSelf));
            // The selected tab's Button becomes non-interactable while the other buttons stay
            // interactable.
            Assert.False(buttons[0].GetComponent<Button>().interactable);
            buttons[1].gameObject.SetActive(false);
            // Indexes count only active buttons: with button 1 hidden, index 1 reaches button 2.
            Assert.Same(buttons[2], tabs.SelectTab(1));
            // SelectTab also accepts the button itself instead of an index.
            tabs.SelectTab(buttons[2]);
            Assert.Equal(new[] { false, false, true }, views.Select(v => v.activeSelf));
            Assert.Equal(new[] { true, false }, new[] { buttons[0], buttons[2] }.Select(b => b.GetComponent<Button>().interactable));
        }

        [Fact]
        public void UISwitchButtonInitIsSilentAndClicksNotifyAfterSwitching()
        {
            Start();
            var on = new GameObject("On");
            var off = new GameObject("Off");
            var button = Make<UISwitchButton>();
            // Build.Set returns its target, so the two private fields can be set in a chain.
            Build.Set(Build.Set(button, "_on", on), "_off", off);
            var heard = new List<(bool, bool)>();
            // Each event records the new state together with whether On is already active, showing
            // whether the objects switched before listeners ran.
            button.ChangedOnOff += state => heard.Add((state, on.activeSelf));
            // Init sets the on and off objects without raising ChangedOnOff.
            button.Init(true);
            Assert.True(on.activeSelf && !off.activeSelf);
            Assert.Empty(heard);
            Host.Click(button.gameObject);
            Assert.True(off.activeSelf && !on.activeSelf);
            Assert.Null(Selected);
            Host.Click(button.gameObject);
            // The first click switches to off and the second back to on. Both pairs show that On
            // had already switched when the event fired.
            Assert.Equal(new[] { (false, false), (true, true) }, heard);
        }

        [Fact]
        public void GameModeStepsAreGuardedAndFindDerivedServices()
        {
            Host.Reset();
            var mode = Make<CountingMode>();
            var service = Make<DerivedService>(mode.gameObject, false);
            // Order in the array: service Inits, Activations, Deactivations, Deinits, then the
            // mode's Deactivations.
            var counts = new Func<int[]>(() => new[] { service.Inits, service.Activations, service.Deactivations, service.Deinits, mode.Deactivations });
            // Before Initialize every step is a no-op. Activate, Deactivate and Deinitialize on
            // the mode and Activate on the service leave all counts at 0.
            mode.StartCoroutine(mode.Activate());
            Assert.False(mode.IsActive);
            mode.Deactivate();
            mode.Deinitialize();
            service.Activate();
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, counts());
            // Initializing twice still counts a single Init.
            mode.Initialize();
            mode.Initialize();
            // GetService returns a child service whose type derives from the requested one, and
            // returns null when no child matches.
            Assert.Same(service, mode.GetService<CountingService>());
            Assert.Null(mode.GetService<SceneUI>());
            // The Activate coroutine has already finished by the next line, since IsActive and the
            // service's IsActive are both true there.
            mode.StartCoroutine(mode.Activate());
            Assert.True(mode.IsActive && service.IsActive);
            mode.Deactivate();
            mode.Deactivate();
            // Deactivating twice counts once on both the mode and the service.
            Assert.Equal(new[] { 1, 1, 1, 0, 1 }, counts());
            mode.StartCoroutine(mode.Activate());
            // Deinitializing an active mode deactivates it first, so Deactivations rise to 2 next
            // to a single Deinit, and the second Deinitialize changes nothing.
            mode.Deinitialize();
            mode.Deinitialize();
            Assert.False(mode.IsActive || service.IsActive);
            Assert.Equal(new[] { 1, 2, 2, 1, 2 }, counts());
            // After Deinitialize, Initialize runs again, so Inits reaches 2, and the service is
            // found through its exact type as well.
            mode.Initialize();
            Assert.Equal(2, service.Inits);
            Assert.Same(service, mode.GetService<DerivedService>());
        }

        [Fact]
        public void SceneUIOpensAndGetsDerivedViews()
        {
            Host.Reset();
            var ui = Make<SceneUI>();
            var open = Make<UIView>(ui.gameObject);
            var view = Make<DerivedView>(ui.gameObject, false);
            // After Initialize and Activate, the view made active comes up open while the inactive
            // one stays closed.
            ui.Initialize(null);
            ui.Activate();
            Assert.True(open.IsOpen && !view.IsOpen);
            Assert.Same(view, ui.Get<CountingView>());
            // Open for a view type with no instance under this SceneUI returns null.
            Assert.Null(ui.Open<HelpView>());
            Assert.Same(view, ui.Open<CountingView>());
            Assert.True(view.IsOpen && view.gameObject.activeSelf);
            ui.Close(view);
            Assert.False(view.IsOpen || view.gameObject.activeSelf);
        }

        [Fact]
        public void UIViewOpensAndClosesOnce()
        {
            Host.Reset();
            var view = Make<CountingView>(null, false);
            var closedInactive = new List<bool>();
            view.HasClosed += () => closedInactive.Add(!view.gameObject.activeSelf);
            // Closing a view that was never opened does nothing and raises no HasClosed.
            view.Close();
            Assert.Empty(closedInactive);
            view.Open();
            view.Open();
            // Open initializes the view before OnOpen runs and activates its GameObject.
            Assert.True(view.InitializedBeforeOpen && view.gameObject.activeSelf);
            view.Close();
            view.Close();
            Assert.Equal((1, 1), (view.Opens, view.Closes));
            // Repeated Open and Close each run their hook once, and HasClosed fires once, after
            // the GameObject is already inactive.
            Assert.Equal(new[] { true }, closedInactive);
        }

        [Fact]
        public void GameInstanceKeepsTheFirstAcrossScenes()
        {
            Start("", "LanlenixDay");
            Nickname("영희");
            var first = Instance;
            // Reloading the scene creates a second game instance, but only the first survives.
            // With the nickname kept, character select opens instead of NicknameView.
            SceneManager.LoadScene("LanlenixDay");
            Do("wait 0.1");
            Assert.Same(first, Instance);
            Assert.Single(Game.FindAll(), o => o.GetComponent<JejuSportGameInstance>() != null);
            Assert.True(Active("LanlenixCharacterSelectView") && !Active("NicknameView"));
        }

        [Theory]
        [InlineData(-2, -1, 3)]
        [InlineData(1, 2, 3)]
        [InlineData(-1, 1, 2)]
        public void BillboardPlaysVideosOutsideTheScheduleOrWithTooFewLines(int fromHours, int toHours, int lines)
        {
            // Each case serves a schedule of start time, end time and stream link, cut to the
            // given number of lines. Cases -2,-1 and 1,2 put now outside the window. Case -1,1 is
            // inside it but has no link line. In all three the web view stays off and the video
            // plays.
            var now = DateTime.Now;
            var text = new[] { $"{now.AddHours(fromHours):s}", $"{now.AddHours(toHours):s}", "https://stream.example/live" };
            Start(Serve(string.Join("\n", text.Take(lines))), "Stadium");
            var video = C<VideoPlayer>("Screen");
            // Waits until either outcome appears, then checks which one it was.
            Until(() => Active("WebView") || video.isPlaying);
            Assert.False(Active("WebView"));
            Assert.True(video.isPlaying);
        }

        [Fact]
        public void SequenceVideoPlayerWrapsAfterAFailedRequest()
        {
            // With an empty first argument to Start, the billboard's request fails and the
            // sequence player starts by itself.
            Start("", "Stadium");
            var video = C<VideoPlayer>("Screen");
            Until(() => video.isPlaying);
            Assert.False(Active("WebView"));
            var clips = new List<string> { video.clip.name };
            // Sampling after 5.1, then 3, then 4 more seconds gives promo_2, promo_1, promo_1: the
            // clip advances at each clip end and wraps after the last.
            foreach (var seconds in new[] { "5.1", "3", "4" })
            {
                Do("wait " + seconds);
                clips.Add(video.clip.name);
            }
            Assert.Equal(new[] { "promo_1", "promo_2", "promo_1", "promo_1" }, clips);
            // Played again, it restarts and still moves on one clip per clip end.
            C<SequenceVideoPlayer>("Screen").Play();
            Do("wait 5.1");
            Assert.Equal("promo_2", video.clip.name);
        }

        [Theory]
        [InlineData("Exhibit_Hall_02", "홍보관2")]
        [InlineData("Exhibit_Hall_03", "홍보관3")]
        [InlineData("Lobby", "스타디움")]
        public void PortalViewNamesTheDestination(string scene, string name)
        {
            Host.Reset();
            // View and trigger are built inactive and wired by hand, so only the message
            // SetPortalTrigger writes is exercised.
            var view = Make<PortalView>(null, false);
            var text = Build.Text("Message", view.gameObject);
            Build.Set(view, "_tmpText", text);
            var portal = Make<PortalTrigger>(null, false);
            Build.Set(portal, "_targetSceneName", scene);
            view.SetPortalTrigger(portal);
            // The target scene name is mapped to a display name, which is placed inside the colour
            // tag of the question.
            Assert.Equal($"<color=#ffff00>{name}</color> 으로 \n이동 하시겠습니까?", text.text);
        }

        [Fact]
        public void PortalIgnoresItsFirstTwoSecondsAndRemotePlayers()
        {
            ToCharacterScene();
            Nickname();
            Do("click Enter");
            Until(() => F("Player") != null);
            // Putting the player on the portal within its first two seconds opens no prompt.
            // Moving away and waiting 2 seconds ends that window.
            var portal = F("Portal_Exhibit_Hall_02").transform.position;
            F("Player").transform.position = portal;
            Do("wait 0.2");
            Assert.False(Active("PortalView"));
            F("Player").transform.position = Vector3.zero;
            Do("wait 2");
            // An object tagged Player but not the local player moves onto the portal and is
            // ignored.
            var remote = new GameObject("Remote") { tag = "Player" };
            remote.AddComponent<CharacterController>().Move(portal);
            Do("wait 0.2");
            Assert.False(Active("PortalView"));
            F("Player").transform.position = portal;
            Do("wait 0.2");
            Assert.True(Active("PortalView"));
        }

        [Fact]
        public void UnavailableChairNeverPromptsNorSeats()
        {
            ToLanlenix();
            var broken = F("BrokenChair");
            // Walking forward until z passes -1.5 pushes the player into the broken chair, as the
            // overlapping bounds confirm.
            Do("down w");
            Until(() => Pos.z > -1.5f);
            Do("up w", "wait 0.3");
            Assert.True(broken.GetComponent<Collider>().bounds.Intersects(F("Player").GetComponent<CharacterController>().bounds));
            Assert.False(broken.GetComponentInChildren<Canvas>(true).gameObject.activeSelf);
            // Even while overlapping, no prompt shows, and f leaves the player standing with the
            // cursor still locked.
            Do("press f");
            Assert.False(Anim.GetBool("Sitting"));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void SceneLoaderJoinsOnlyARoomWithTheScenesHash()
        {
            ToCharacterScene();
            Nickname();
            // Reflection reaches PhotonNetwork's private static room list so fake rooms can be
            // seeded before entering.
            var rooms = (List<Room>)typeof(PhotonNetwork).GetField("_rooms", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Room Seed(string scene, byte maxPlayers)
            {
                var options = new RoomOptions { MaxPlayers = maxPlayers, CustomRoomProperties = new Hashtable { { "m", scene.GetHashCode() } }, CustomRoomPropertiesForLobby = new[] { "m" } };
                // Room has no public constructor, so it is created by reflection. Its name joins
                // scene and capacity so the seeded rooms stay distinct.
                var room = (Room)Activator.CreateInstance(typeof(Room), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { scene + maxPlayers, options, "" }, null);
                rooms.Add(room);
                return room;
            }
            // The loader has to pass over the hall room and the 10-slot Stadium room and join the
            // Stadium room with 15 slots.
            Seed("Exhibit_Hall", 15);
            Seed("Stadium", 10);
            var match = Seed("Stadium", 15);
            Do("click Enter", "wait 4");
            Assert.Same(match, PhotonNetwork.CurrentRoom);
        }

        [Fact]
        public void PlayerAutoRunCancelsJumpsAboutJumpHeightAndClampsPitch()
        {
            ToStadium();
            var z = Pos.z;
            // Right mouse starts auto-run, which covers more than 3.5 units forward in one second.
            Do("rmb", "wait 1");
            Assert.True(Pos.z - z > 3.5f);
            // Pressing a stops the auto-run, so over the following second z moves less than 0.01.
            Do("press a", "wait 1");
            z = Pos.z;
            Do("wait 1");
            Assert.InRange(Pos.z - z, -0.01f, 0.01f);
            float ground = Pos.y, top = ground;
            Do("press space");
            // Stepping 90 frames one at a time tracks the highest y. The peak must be 1.1 to 1.25
            // above ground, and the player must land back on it.
            for (int i = 0; i < 90; i++)
            {
                Host.Frame();
                top = Math.Max(top, Pos.y);
            }
            Assert.InRange(top - ground, 1.1f, 1.25f);
            Assert.InRange(Pos.y - ground, -0.01f, 0.01f);
            var target = F("CameraTarget").transform;
            // A large downward look stops pitch at 70 degrees. Holding up for four seconds stops
            // it at -30, read through DeltaAngle because eulerAngles reports that as 330.
            Do("look 0 -2000");
            Assert.Equal(70, target.eulerAngles.x, 0.01);
            Do("down up", "wait 4", "up up");
            Assert.Equal(-30, Mathf.DeltaAngle(0, target.eulerAngles.x), 0.01);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChatEscapesNamesAndColorsOthers(bool lanlenix)
        {
            // The Lanlenix mode and the hall mode share the chat formatting and differ only in the
            // colours for self and others.
            if (lanlenix)
                ToLanlenix("<i>a");
            else
                ToHall("<i>a");
            var remote = Make<PhotonView>();
            // Player has no public constructor, so a remote one is built by reflection and set as
            // the remote view's Owner.
            var player = (Player)Activator.CreateInstance(typeof(Player), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { false }, null);
            player.NickName = "<u>r";
            typeof(PhotonView).GetProperty("Owner").SetValue(remote, player);
            var mode = (IReceivedRPC)GameModeBase.Instance;
            // Every < in names and messages gets a zero-width space after it, which keeps it from
            // forming a rich-text tag. An empty message still prints the sender's name.
            mode.OnReceivedChat(C<PhotonView>("Player"), "1<2");
            mode.OnReceivedChat(remote, "");
            var (me, other) = lanlenix ? ("#f7ee04", "#ffffff") : ("#0000FF", "#000000");
            Assert.Equal($"\n<color={me}><\u200Bi>a : 1<\u200B2</color>\n<color={other}><\u200Bu>r : </color>", Text("ChatText"));
        }

        [Fact]
        public void ExtensionsCountValuesAndFindComponentsInScenes()
        {
            Start();
            var scene = SceneManager.GetActiveScene();
            // Scene.GetComponent looks only at active objects by default and includes inactive
            // ones when passed true. The Enter button is found only that way, and SceneLoader is
            // absent either way.
            Assert.NotNull(scene.GetComponent<TitleView>());
            Assert.Null(scene.GetComponent<Button>());
            Assert.Same(C<Button>("Enter"), scene.GetComponent<Button>(true));
            Assert.Null(scene.GetComponent<SceneLoader>(true));
            // HasValue is false only for null and empty, so whitespace counts as a value.
            // SafeCount treats null as 0.
            Assert.Equal(new[] { false, false, true, true }, new[] { null, "", " ", "a" }.Select(s => s.HasValue()));
            Assert.Equal(new[] { 0, 0, 2 }, new[] { null, new int[0], new[] { 1, 2 } }.Select(l => l.SafeCount()));
            var fader = new GameObject("Fader").AddComponent<UIFader>();
            // UIFader.CanvasGroup returns the CanvasGroup on the fader's own GameObject.
            Assert.Same(fader.GetComponent<CanvasGroup>(), fader.CanvasGroup);
        }
    }
}
