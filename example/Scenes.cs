/*
 * Builds every scene and prefab in code. Register gives Host one builder per scene name and per
 * prefab name. Each builder creates objects and components through the helpers from Build, then
 * wires the scripts' serialized private fields by name with chained Set calls, so each string must
 * match the script's field name exactly as spelled there. Scenes that show the world share
 * Common's event system, camera and ground. The multiplayer scenes take the player pawn and UI
 * from registered prefabs, so Host.Prefab relies on Register having added them.
 */
using System;
using Cinemachine;
using Quarara;
using Quarara.JejuSport;
using Quarara.JejuSport.UI;
using Quarara.LanlenixDay;
using Quarara.LanlenixDay.UI;
using Quarara.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using AdvancedPeopleSystem;
using static Example.Build;
using GameplayView = Quarara.JejuSport.UI.GameplayView;
using LanlenixGameplayView = Quarara.LanlenixDay.UI.GameplayView;

namespace Example
{
    /// <summary>
    /// The scenes and prefabs, built in code with only the objects and fields the scripts read.
    /// </summary>
    public static class Scenes
    {
        public const string Title = "Title";
        /// <summary>
        /// Layer numbers that Register names; the player prefab and the billboard are placed on
        /// them.
        /// </summary>
        public const int InteractableLayer = 6, PlayerLayer = 7;

        /// <summary>
        /// Guards Register so layers, scenes and prefabs are added to Host only once, even if Start
        /// runs again.
        /// </summary>
        static bool _registered;

        public static void Register()
        {
            if (_registered)
                return;
            _registered = true;
            Host.AddLayer(InteractableLayer, "Interactable");
            Host.AddLayer(PlayerLayer, "Player");

            Host.RegisterScene(Title, BuildTitle);
            Host.RegisterScene("CharacterScene", BuildCharacterScene);
            Host.RegisterScene("Stadium", () => BuildMultiplay("GameplayUI", stadium: true));
            // The three halls share one builder, so each gets the same social layout with a single
            // portal back to the Stadium.
            foreach (var hall in new[] { "Exhibit_Hall", "Exhibit_Hall_02", "Exhibit_Hall_03" })
                Host.RegisterScene(hall, () => BuildMultiplay("SocialUI", stadium: false));
            Host.RegisterScene("LanlenixDay", BuildLanlenixDay);
            Host.RegisterScene("Loading", BuildLoading);

            Host.RegisterPrefab("SceneLoader", BuildSceneLoader);
            Host.RegisterPrefab("JejuSportGameInstance", root => GameInstance<JejuSportGameInstance>(root));
            Host.RegisterPrefab("Player", BuildPlayer);
            Host.RegisterPrefab("GameplayUI", root => BuildGameplayUI(root, social: false));
            Host.RegisterPrefab("SocialUI", root => BuildGameplayUI(root, social: true));
        }

        /// <summary>
        /// Generic so the same setup serves both game-instance types. Every instance gets a new
        /// mixer of its own.
        /// </summary>
        static T GameInstance<T>(GameObject go) where T : JejuSportGameInstance
        {
            var instance = go.Add<T>();
            instance.AudioMixer = new AudioMixer("MainMixer", "Master");
            return instance;
        }

        /// <summary>
        /// Sets up the event system, a main camera tagged MainCamera with a brain, and a 200 by 200
        /// ground. The ground's offset of -0.5 and height of 1 put its top face at y 0.
        /// </summary>
        static void Common()
        {
            Obj("EventSystem").Add<EventSystem>();
            var camera = Obj("Main Camera", position: new Vector3(0, 2, -5));
            camera.tag = "MainCamera";
            camera.Add<Camera>();
            // Blend time is set to 1 s in place of the brain's default of 2 s.
            camera.Add<CinemachineBrain>().m_DefaultBlend.BlendTime = 1;
            Box(Obj("Ground"), new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
        }

        /// <summary>
        /// The title has no camera or ground. It holds only the event system, the loader UI with
        /// its active title view and Enter button, and a game mode wired to that UI.
        /// </summary>
        static void BuildTitle()
        {
            Obj("EventSystem").Add<EventSystem>();
            var ui = Obj("LoaderUI").Add<LoaderUI>();
            var title = View<TitleView>(ui.gameObject, active: true);
            title.Set("_enterButton", Button("Enter", title.gameObject));
            Obj("GameMode").Add<LoaderGameMode>().Set("_selfInitialize", true).Set("_sceneUI", ui);
        }

        static void BuildCharacterScene()
        {
            Common();
            var ui = Obj("CharacterUI").Add<CharacterUI>();
            NicknameView(ui.gameObject);
            // Character selection leads on to the Stadium scene.
            CharacterSelectView<CharacterSelectView>(ui.gameObject).Set("_nextSceneName", "Stadium");
            Obj("GameMode").Add<CharacterGameMode>().Set("_selfInitialize", true).Set("_sceneUI", ui);
        }

        /// <summary>
        /// Builds the nickname view with two button layouts, each holding its own Apply button, and
        /// hands both over in _applyButtons. Cancel exists only in the two-button layout and is
        /// wired straight to view.Cancel.
        /// </summary>
        static NicknameView NicknameView(GameObject parent)
        {
            var view = View<NicknameView>(parent);
            var one = Obj("OneButton", view.gameObject);
            var two = Obj("TwoButton", view.gameObject);
            // The nickname widget gets 2 and 10 as its minimum and maximum lengths.
            var widget = Obj("NicknameInput", view.gameObject).Add<InputWidget>()
                .Set("_minLength", 2).Set("_maxLength", 10);
            widget.Set("_inputField", Obj("NicknameField", widget.gameObject).Add<TMP_InputField>())
                .Set("_lengthText", Text("Length", widget.gameObject));
            Button("Cancel", two, view.Cancel);
            return view.Set("_title", Text("Title", view.gameObject))
                .Set("_oneButton", one).Set("_twoButton", two).Set("_inputWidget", widget)
                .Set("_applyButtons", new[] { Button("Apply", one), Button("Apply", two) });
        }

        /// <summary>
        /// Generic so one layout serves the plain and the derived select view. Each panel's switch
        /// button is named after the other setting: MalePanel holds SwitchToFemale, and FemalePanel
        /// holds SwitchToMale.
        /// </summary>
        static T CharacterSelectView<T>(GameObject parent) where T : CharacterSelectView
        {
            var view = View<T>(parent);
            CustomizingPanel Panel(string name, string switchTo)
            {
                var panel = Obj(name, view.gameObject).Add<CustomizingPanel>();
                return panel.Set("_switchButton", Button("SwitchTo" + switchTo, panel.gameObject)).Set("_switchSettingsName", switchTo);
            }
            return view.Set("_nicknameText", Text("Nickname", view.gameObject))
                .Set("_characterCustomization", Obj("Model", view.gameObject).Add<CharacterCustomization>())
                .Set("_malePanelUI", Panel("MalePanel", "Female"))
                .Set("_femalePanelUI", Panel("FemalePanel", "Male"))
                .Set("_enterButton", Button("Enter", view.gameObject));
        }

        /// <summary>
        /// The Stadium and the halls share everything up to the game mode. The Stadium then adds
        /// three portals, the billboard and an info desk, while a hall adds one portal back.
        /// </summary>
        static void BuildMultiplay(string uiPrefab, bool stadium)
        {
            Common();
            var start = Obj("StartPoint");
            // _useSavedPostion is true only for the Stadium, so only there does the game mode
            // receive the flag to use a saved position, such as the one the hall's portal stores.
            Obj("GameMode").Add<MultiplayGameMode>()
                .Set("_defaultPawnPrefab", Host.Prefab("Player"))
                .Set("_sceneUIPrefab", Host.Prefab(uiPrefab))
                .Set("_startPoint", start.transform)
                .Set("_useSavedPostion", stadium);
            if (stadium)
            {
                Portal("Exhibit_Hall", new Vector3(-10, 0, 0));
                Portal("Exhibit_Hall_02", new Vector3(10, 0, 0));
                Portal("Exhibit_Hall_03", new Vector3(0, 0, -10));
                Billboard();
                var desk = Obj("InfoDesk", position: new Vector3(5, 0, 5));
                // The desk's box is 2 units on each side, centred 1 unit up so it rests on the
                // ground, and its trigger is given a detection range of 3.
                desk.Add<ActiveTriggerByPlayer>().Set("_detactionRange", 3f).Set("_interactableCollider", Box(desk, new Vector3(0, 1, 0), Vector3.one * 2, true));
            }
            else
            {
                // The way back to the Stadium saves where to come out: beside the hall's portal there.
                Portal("Stadium", new Vector3(0, 0, -8)).Set("_isSavePosition", true)
                    .Set("_spawnPosition", Obj("StadiumReturnPoint", position: new Vector3(-7, 0, 0)).transform);
            }
        }

        /// <summary>
        /// A 2 by 2 by 2 box centred 1 unit up, so it sits on the ground, forms the portal's
        /// volume, and the trigger carries the target scene's name.
        /// </summary>
        static PortalTrigger Portal(string target, Vector3 position)
        {
            var portal = Obj("Portal_" + target, position: position);
            Box(portal, new Vector3(0, 1, 0), new Vector3(2, 2, 2), true);
            return portal.Add<PortalTrigger>().Set("_targetSceneName", target);
        }

        /// <summary>
        /// The billboard hangs 20 units ahead and 5 up on the Interactable layer. Its camera and
        /// web view are created inactive, and every part reaches the trigger through its fields.
        /// </summary>
        static void Billboard()
        {
            var board = Obj("Billboard", position: new Vector3(0, 5, 20));
            board.layer = InteractableLayer;
            var camera = Obj("BillboardCamera", board, false, new Vector3(0, 0, -6));
            var web = Obj("WebView", board, false).Add<WebViewClick>();
            var screen = Obj("Screen", board);
            var player = screen.Add<SequenceVideoPlayer>().Set("_videoClips", new[] { new VideoClip("promo_1", 5), new VideoClip("promo_2", 3) });
            // The schedule URL comes from the environment variable BILLBOARD_SCHEDULE_URL. When
            // that variable is not set, the field receives an empty string.
            board.Add<BillboardTrigger>()
                .Set("_interactableCollider", Box(board, Vector3.zero, new Vector3(8, 4, 0.5f)))
                .Set("_detactionRange", 10f)
                .Set("_billboardCamera", camera.Add<CinemachineVirtualCamera>())
                .Set("_activationOutline", board.Add<Outline>())
                .Set("_streamingUrl", Environment.GetEnvironmentVariable("BILLBOARD_SCHEDULE_URL") ?? "")
                .Set("_webViewClick", web)
                .Set("_sequenceVideoPlayer", player);
        }

        /// <summary>
        /// Builds a self-contained scene under one UI object: nickname and character select views,
        /// a gameplay view with chat, zoom and exit, an exit view and help. It also adds a game
        /// mode that spawns the player pawn at (3, 0, -5).
        /// </summary>
        static void BuildLanlenixDay()
        {
            Common();
            GameInstance<LanlenixGameInstance>(Obj("GameInstance"));
            var start = Obj("StartPoint", position: new Vector3(3, 0, -5));
            var ui = Obj("LanlenixUI").Add<LanlenixUI>();
            NicknameView(ui.gameObject);
            CharacterSelectView<LanlenixCharacterSelectView>(ui.gameObject);
            // The zoom camera starts inactive, so the brain ignores it until something activates
            // it.
            var zoomCamera = Obj("ZoomCamera", active: false, position: new Vector3(0, 3, 2)).Add<CinemachineVirtualCamera>();
            var view = View<LanlenixGameplayView>(ui.gameObject);
            var panel = Obj("DefaultPanel", view.gameObject);
            Chat(view, panel);
            Button("ExitButton", panel.gameObject, view.OnClickExit);
            // The zoom and zoom-cancel buttons start hidden. The view receives the cancel button
            // as a GameObject but the zoom button as a Button.
            view.Set("_zoomVirtaulCamera", zoomCamera.gameObject)
                .Set("_defaultPanel", panel)
                .Set("_zoomCancelButton", Button("ZoomCancel", view.gameObject, active: false).gameObject)
                .Set("_zoomButton", Button("Zoom", view.gameObject, active: false));
            ExitView(ui.gameObject);
            View<HelpView>(ui.gameObject);
            Obj("GameMode").Add<LanlenixGameMode>().Set("_selfInitialize", true).Set("_sceneUI", ui)
                .Set("_defaultPawnPrefab", Host.Prefab("Player")).Set("_startPoint", start.transform);
            // Walking straight ahead from the start passes the broken chair, then reaches the good one.
            Chair("BrokenChair", new Vector3(3, 0, -1), unavailable: true);
            // Both chairs share x 3 with the start point at z -5, so the broken one is 4 units
            // ahead and the good one 8.
            Chair("Chair", new Vector3(3, 0, 3), unavailable: false);
            var npc = Obj("SittingNPC", position: new Vector3(0, 0, 6));
            // The NPC's animator gets a Sitting state tied to its Sitting bool.
            npc.Add<Animator>().AddState("Sitting", a => a.GetBool("Sitting"), 0);
            npc.Add<SittingNPC>();
        }

        /// <summary>
        /// A chair is a 3 by 3 box 2 high, plus a prompt 2 units up with its text on its own canvas
        /// and a Seat child marking the player's position. Unavailable is set only on the broken
        /// chair.
        /// </summary>
        static void Chair(string name, Vector3 position, bool unavailable)
        {
            var chair = Obj(name, position: position);
            Box(chair, new Vector3(0, 1, 0), new Vector3(3, 2, 3), true);
            var pivot = Obj("Prompt", chair, position: new Vector3(0, 2, 0));
            var canvas = Obj("PromptCanvas", pivot).Add<Canvas>();
            Text("PromptText", canvas.gameObject, "F : 앉기");
            chair.Add<ChairTrigger>().Set("Unavailable", unavailable).Set("_hudPivot", pivot.transform)
                .Set("_playerPosition", Obj("Seat", chair).transform)
                .Set("_Canvas", canvas);
        }

        /// <summary>
        /// The loading scene holds only the loader and its fade group on one object. It is loaded
        /// over the title, which supplies the event system.
        /// </summary>
        static void BuildLoading()
        {
            var loading = Obj("LoadingScene");
            loading.Add<LoadingScene>().Set("_fadeCanvasGroup", loading.Add<CanvasGroup>());
        }

        /// <summary>
        /// The fade starts at alpha 0, fully transparent, so it covers nothing until it is faded
        /// in.
        /// </summary>
        static void BuildSceneLoader(GameObject root)
        {
            var fade = Obj("Fade", root).Add<CanvasGroup>();
            fade.alpha = 0;
            root.Add<SceneLoader>().Set("_fadeCanvasGroup", fade).Set("_debugText", Text("DebugText", root));
        }

        /// <summary>
        /// The player prefab is tagged Player on the Player layer. It has a 0.3-radius
        /// CharacterController, a network view, an animated model, a follow camera 4 units behind a
        /// target 1.5 up, a sitting camera, and a nickname label above the head that turns to face
        /// the main camera.
        /// </summary>
        static void BuildPlayer(GameObject root)
        {
            root.tag = "Player";
            root.layer = PlayerLayer;
            var body = root.Add<CharacterController>();
            body.radius = 0.3f;
            root.Add<Photon.Pun.PhotonView>();
            var model = Obj("Model", root);
            var animator = model.Add<Animator>();
            animator.AddState("Social", a => a.GetFloat("Social") != 0, 2, new SocialState { parameterName = "Social" });
            animator.AddState("Sitting", a => a.GetBool("Sitting"), 0);
            var target = Obj("CameraTarget", root, position: new Vector3(0, 1.5f, 0));
            // Both player cameras are created inactive, like the zoom and billboard cameras.
            var follow = Obj("FollowCamera", target, false, new Vector3(0, 0, -4)).Add<CinemachineVirtualCamera>();
            var sitting = Obj("SittingCamera", root, false, new Vector3(0, 2, -2)).Add<CinemachineVirtualCamera>();
            var nickname = Obj("Nickname", root, position: new Vector3(0, 2.2f, 0)).Add<TextMeshPro>();
            nickname.gameObject.Add<LookMainCamera>();
            // Only the Default layer counts as ground, so ground checks skip the Player layer the
            // pawn itself is on.
            root.Add<JejuPlayerController>().Set("_animator", animator).Set("_virtualCamera", follow.gameObject)
                .Set("_followVirtaulCamera", target.transform).Set("_sittingCamera", sitting.gameObject)
                .Set("GroundLayers", (LayerMask)LayerMask.GetMask("Default"));
            root.Add<JejuPlayerCharacter>().Set("_characterCustomization", model.Add<CharacterCustomization>())
                .Set("_nicknameText", nickname);
        }

        /// <summary>
        /// One builder serves both UI prefabs. Both get chat and motion tabs with eight motion
        /// cards, chat, help and a portal view. Only the gameplay variant adds mute, exit, zoom and
        /// toast views and the exit confirmation.
        /// </summary>
        static void BuildGameplayUI(GameObject root, bool social)
        {
            var ui = root.Add<GameplayUI>();
            // The hud is typed as UIView so either view fits. The cast to GameplayView below runs
            // only in the non-social branch, where hud was built as a GameplayView.
            UIView hud = social ? View<SocialView>(root, active: true) : View<GameplayView>(root, active: true);
            var tabs = Obj("Tabs", hud.gameObject).Add<TabController>();
            var chatPanel = Obj("ChatPanel", hud.gameObject);
            var motionPanel = Obj("MotionPanel", hud.gameObject);
            Tab("ChatTab", tabs, chatPanel);
            Tab("MotionTab", tabs, motionPanel);
            // Motion IDs run from 1 to 8, one per button, Motion1 to Motion8.
            for (int i = 1; i <= 8; i++)
                Button("Motion" + i, motionPanel).gameObject.Add<MotionCard>().Set("_motionID", i);
            Chat(hud, chatPanel);
            hud.Set("_tabController", tabs);
            if (!social)
            {
                var gameplay = (GameplayView)hud;
                var mute = Button("MuteButton", hud.gameObject).gameObject.Add<UISwitchButton>()
                    .Set("_on", Obj("MuteOn", hud.gameObject)).Set("_off", Obj("MuteOff", hud.gameObject));
                gameplay.Set("_muteButton", mute);
                Button("ExitButton", hud.gameObject, gameplay.OnClickExit);
                var zoom = View<ZoomView>(root);
                Button("ZoomOut", zoom.gameObject, zoom.OnClickZoomOut);
                var toast = View<ToastMessageView>(root);
                toast.Set("_text", Text("Message", toast.gameObject));
                ExitView(root);
            }
            View<HelpView>(root);
            var portal = View<PortalView>(root);
            portal.Set("_tmpText", Text("Message", portal.gameObject));
            Button("OK", portal.gameObject, portal.OnClickOK);
            Button("Cancel", portal.gameObject, portal.OnClickCancel);
        }

        static void Tab(string name, TabController tabs, GameObject view) =>
            Button(name, tabs.gameObject).gameObject.Add<TabButton>().Set("_tabView", view);

        /// <summary>
        /// Chat parts are set on the given view by field name, so both view types need the same
        /// four chat fields. The canvas group sits on the Chat object itself.
        /// </summary>
        static void Chat(UIView view, GameObject parent)
        {
            var chat = Obj("Chat", parent);
            var scroll = Obj("ChatScroll", chat).Add<ScrollRect>();
            view.Set("_inputField", Obj("ChatInput", chat).Add<TMP_InputField>())
                .Set("_chatScrollRect", scroll)
                .Set("_chatText", Text("ChatText", scroll.gameObject))
                .Set("_chatCanvasGroup", chat.Add<CanvasGroup>());
        }

        /// <summary>
        /// The exit confirmation has OK and Cancel buttons wired straight to the view's handlers.
        /// </summary>
        static void ExitView(GameObject parent)
        {
            var exit = View<ExitView>(parent);
            Button("OK", exit.gameObject, exit.OnClickOK);
            Button("Cancel", exit.gameObject, exit.OnClickCancel);
        }
    }
}
