// The scene "combat" and the prefabs, built as the Unity editor would have saved them: every component
// the scripts reach through Instance or a field, on objects named after their fields, with inspector
// values in plainest working form. Art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using TapjoyUnity.Internal;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    /// <summary>
    /// Register hands prefab builders and the "combat" builder to EngineDriver. Build makes each
    /// component by hand with its inspector values, then Fill stubs every object field left empty.
    /// The made table lets a field typed as a manager point at the manager already built, so the
    /// order of Make calls matters.
    /// </summary>
    public static class Scene
    {
        /// <summary>Array fields as long as the scripts index them; fields not named here get one element.</summary>
        static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>
        {
            ["DisPlayData"] = 18, ["DisPlayDataName"] = 18, ["RoomData"] = 9, ["RoomDataName"] = 9, ["PersonalData"] = 8, ["PersonalDataName"] = 8,
            ["Viewing_UIButton"] = 9, ["Human_UIButton"] = 9, ["Zombie_UIButton"] = 9,
            ["Rank_Ateam"] = 8, ["Name_Ateam"] = 8, ["Kill_Ateam"] = 8, ["Rank_Bteam"] = 8, ["Name_Bteam"] = 8, ["Kill_Bteam"] = 8,
            ["WeaponSlot"] = 4, ["WeaponSlot_Image"] = 4, ["WeaponImageBackGround_ShouldbeEquip"] = 4,
            ["FX_Volumn_Ini"] = 17, ["Weapon"] = 7, ["Reload_Clip"] = 3, ["Damaged_Clip"] = 4, ["TurnZombie_Clip"] = 3, ["Z_Attack_Clip"] = 3,
            ["Z_Dead_Clip"] = 3, ["Z_BackGround_Clip"] = 6, ["Massage_ob"] = 4, ["StartPopUp_Ob"] = 3, ["PlayerDeadEXP_ChildPosition"] = 3,
        };

        /// <summary>Objects hidden when the scene opens: pop-ups, notices and what the scripts show later.</summary>
        static readonly HashSet<string> Hidden = new HashSet<string>
        {
            "DisConnect_Ob", "UserName_Ob", "Intro_Ob", "CouponInput_Pop", "CouponReward_Display", "CashShop_Window", "Review_Window", "Reward_Window",
            "FaceBookLike_Window", "Rewards_Window", "PopUpWindow", "Video_Window", "VersionCheck_Ob", "BackGroundButton", "BackGroundButton_Popup",
            "WeaponInven_PopUp", "GameOver_Ob", "GameOver_Gold", "Confirm_GameEnd", "GameQuit", "AppQuit", "ManualRoom", "JoinManualRoom", "FindRoomWindow",
            "Scope", "ViewingModeMassage", "ViewingModeMassage_Des", "Massage_ob", "Button_Tutorial", "StartPopUp_Ob", "OtherGame_PopUp", "DeadDisplay",
            "Dead", "DamagedDirection_Ob", "DamageDisplay_Ob", "Hit_Text_Ob", "ZombieFull", "ObjectPosition", "Rank_Go", "Reward_1_Amount_Ob",
            "Reward_2_Amount_Ob", "Reward_3_Amount_Ob", "Defence_Map", "TeamBattle_Map", "Zombie_Map", "ZombieIO_Map", "Lock", "Select", "DebugWindow",
        };

        /// <summary>
        /// The last component made for each type. Value returns it for a MonoBehaviour-typed field,
        /// so such a field points at that manager instead of a fresh blank one; a manager made
        /// after the Fill that needs it would be missed. Build clears it.
        /// </summary>
        static readonly Dictionary<Type, Component> made = new Dictionary<Type, Component>();
        /// <summary>
        /// The shared atlas that Value puts on each UISprite it creates; Build sets it before the
        /// first Fill.
        /// </summary>
        static UIAtlas atlas;
        /// <summary>
        /// Counter for View, reset by Build, so each build numbers its views from 1.
        /// </summary>
        static int sceneViewId;
        /// <summary>
        /// The STORE_URL environment variable when set and non-empty, otherwise store.html beside
        /// the executable.
        /// </summary>
        public static string StoreUrl => Environment.GetEnvironmentVariable("STORE_URL") is string s && s != ""
            ? s : Path.Combine(AppContext.BaseDirectory, "store.html");

        public static void Register()
        {
            RegisterPrefabs();
            EngineDriver.RegisterScene("combat", Build);
        }

        static GameObject Child(GameObject parent, string name, Vector3 local = default)
        {
            var go = new GameObject(name);
            // A null parent leaves the object at the root; the local position is set after
            // parenting, so it is relative to the parent.
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = local;
            return go;
        }

        static T Make<T>(GameObject parent = null, string name = null) where T : Component
        {
            // The object is named after the type unless a name is given. A second Make of the same
            // type replaces its entry in made.
            var go = Child(parent, name ?? typeof(T).Name);
            var c = go.AddComponent<T>();
            made[typeof(T)] = c;
            return c;
        }

        /// <summary>
        /// Numbers views in the order of calls within Build: the room gets 1, the stage 2,
        /// DefenceMode 3, and the 30 monsters 4 to 33.
        /// </summary>
        static void View(GameObject go) { go.AddComponent<PhotonView>().viewID = ++sceneViewId; }

        /// <summary>Gives each object field not set by hand a blank object named after the field.</summary>
        static void Fill(Component c, params string[] skip)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                // Skips the listed names and any field that already holds an object.
                if (skip.Contains(f.Name) || (f.GetValue(c) is UnityEngine.Object o && o != null)) continue;
                // Only arrays, components and GameObjects are stubbed; number and string fields
                // keep their values.
                if (!t.IsArray && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) continue;
                // A non-empty array set by hand is kept, even if all its slots are null, as with
                // Player's 100 empty slots.
                if (t.IsArray && f.GetValue(c) is Array existing && existing.Length > 0) continue;
                if (t.IsArray)
                {
                    var et = t.GetElementType();
                    // The length comes from Lengths, else 1, and elements are named field_index:
                    // Weapon becomes Weapon_0 to Weapon_6. Arrays of value types get defaults and
                    // arrays of strings get "".
                    int n = Lengths.TryGetValue(f.Name, out var len) ? len : 1;
                    var arr = Array.CreateInstance(et, n);
                    for (int i = 0; i < n; i++) arr.SetValue(Value(c.gameObject, f.Name + "_" + i, et, f.Name), i);
                    f.SetValue(c, arr);
                }
                else
                {
                    var v = Value(c.gameObject, f.Name, t, f.Name);
                    if (v != null) f.SetValue(c, v);
                }
            }
        }

        static object Value(GameObject owner, string name, Type t, string field)
        {
            // The order of tests matters: a MonoBehaviour already made is reused before a new
            // object is considered, and value types, strings and AudioClips are returned without
            // creating an object.
            if (typeof(MonoBehaviour).IsAssignableFrom(t) && made.TryGetValue(t, out var existing)) return existing;
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t == typeof(string)) return "";
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) return null;
            var go = Child(owner, name);
            // Hiding goes by field name, not element name, so all four Massage_ob elements start
            // inactive.
            if (Hidden.Contains(field)) go.SetActive(false);
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            var comp = go.AddComponent(t);
            // Each new UILabel also gets a Localize, and each UISprite the shared atlas.
            if (comp is UILabel) go.AddComponent<Localize>();
            if (comp is UISprite sprite) sprite.atlas = atlas;
            return comp;
        }

        static void Build()
        {
            // Resets shared state, so a second build neither reuses components nor continues view
            // numbering from the last one.
            made.Clear();
            sceneViewId = 0;
            atlas = Child(null, "Atlas").AddComponent<UIAtlas>();
            // Seven sprites named Weapon_0 to Weapon_6, each 64 high.
            for (int i = 0; i < 7; i++) atlas.spriteList.Add(new UISpriteData { name = "Weapon_" + i, height = 64 });

            Make<TapjoyUnity.Internal.TapjoyUnityInit>();
            Make<Admop_Ads>();
            var balance = Make<GamebalanceManager>();
            // Balance values are set by hand; Fill does not touch numbers.
            balance.TeamBattleWinCount = 3; balance.GameEndTime_Zombie = 60; balance.Level = 10; balance.First_Level = 1;
            balance.HP_Min = 100; balance.HP_Max = 200; balance.Accuracy_Min = 30; balance.Accuracy_Max = 50; balance.Move_Min = 100; balance.Move_Max = 150;
            balance.Jump_Min = 60; balance.Jump_Max = 100; balance.HeadShotDefence_Min = 48; balance.HeadShotDefence_Max = 96;
            balance.Weapon_AttackPower_Min = 10; balance.Weapon_AttackPower_Max = 100; balance.Zombie_HP_Min = 200; balance.Zombie_HP_Max = 400;
            balance.Zombie_AttackPower_Min = 20; balance.Zombie_AttackPower_Max = 40; balance.WeaponSpeed_Min = 1; balance.WeasponSpeed_Max = 10;
            balance.Weight_Min = 0; balance.Weight_Max = 50; balance.Reward_DefenceMode_Day = 50; balance.Reward_TeamBattle_Win = 100;
            balance.Reward_Teambattle_Lost = 30; balance.Reward_Zombie_Win = 100; balance.Reward_Zombie_Lost = 30; balance.Reward_ZombieIO_Unit = 10;
            var master = Make<ModuleMaster>(); master.Coin = "Gold"; master.Cash = "Cash"; Fill(master);
            Make<ModeModule>(); Make<Rewards>(); Make<Player_Property>(); Make<ExitGame>(); Make<Achivement>(); Make<EmailSender>();
            Fill(Make<CashShop>());
            var tutorial = Make<Tutorial>(); Fill(tutorial);
            var massage = Make<Massage>();
            massage.CenterMassageTime_Up_Set = 5; massage.CenterMassageTime_Up_Small_Set = 5; massage.CenterMassageTime_Up_Range = 20; massage.CenterMassageTime_Up_Small_Range = 20;
            Fill(massage);

            var hud = Make<UI_HUDCombat>();
            hud.DeadDisplayTime_Set = 3; hud.DamagedDirectionDisplayTime_Set = 1; hud.DamagedDisplayTime_Set = 1; hud.CenterMassageTime_Set = 3;
            // The UI camera sits 10000 below the world. Its child at local z 9000 carries the
            // Rotation tag and a collider of radius 5000.
            hud.UICamera = Child(hud.gameObject, "UICamera", new Vector3(0, -10000, 0)).AddComponent<Camera>();
            var look = Child(hud.UICamera.gameObject, "TouchForRotaion", new Vector3(0, 0, 9000));
            look.tag = "Rotation";
            look.AddComponent<Collider>().radius = 5000;
            hud.TouchForRotaion = look.transform;
            hud.MovePad = Child(hud.gameObject, "MovePad");
            hud.MovePad.AddComponent<UIJoystick>().radius = 50;
            hud.Stick = Child(hud.MovePad, "Stick").transform;
            hud.GameOver_Sprite = Child(hud.gameObject, "GameOver_Sprite");
            hud.GameOver_Sprite.AddComponent<SpriteRenderer>();
            hud.RoomData_String = new[] { "r_mode", "r_oncombat", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_zombiecount" };
            hud.PersonalData_String = new[] { "p_gamestep", "p_kill", "p_dead", "p_assist", "p_exp", "p_deadonce", "team", "score" };
            // CharacterAssetPrefabs is skipped and stays unset.
            Fill(hud, "CharacterAssetPrefabs");
            // Moves the debug arrays (18, 9 and 8 long per Lengths) under DebugWindow, which Fill
            // made inactive because its name is in Hidden.
            foreach (var debug in hud.RoomDataName.Concat(hud.RoomData).Concat(hud.PersonalDataName).Concat(hud.PersonalData).Concat(hud.DisPlayDataName).Concat(hud.DisPlayData))
                debug.transform.parent = hud.DebugWindow.transform;
            // Both room-name labels get the same prompt after Fill has created them.
            hud.ManualRoomID.text = hud.ManualRoomID_Join.text = "Enter the room name";

            var outGame = Make<UI_OutGame>();
            outGame.WeaponInven_PopUp = Child(outGame.gameObject, "WeaponInven_PopUp");
            // Seven icons with WeaponIndex 0 to 6 are made before outGame's Fill, so that Fill
            // keeps the non-empty array and the popup already set.
            outGame.WeaponInven_Icon = Enumerable.Range(0, 7).Select(i =>
            {
                var icon = Child(outGame.WeaponInven_PopUp, "WeaponInven_Icon_" + i).AddComponent<WeaponInven_Icon>();
                icon.WeaponIndex = i;
                Fill(icon);
                return icon;
            }).ToArray();
            Fill(outGame);
            outGame.ServerLog.text = "ServerLog";

            var user = Make<UserSingleton>();
            user.LiveVersion = true; user.GameVersion = 1; user.RotationSpeed_Button = 1; user.RotationSpeed_Touch_X = 10; user.RotationSpeed_Touch_Y = 10; user.RotationSpeed_Option_Zoom = 1;
            // The main camera is a root object at (0, 10, -10), with the weapon camera as its
            // child.
            user.MainCamera = Child(null, "MainCamera", new Vector3(0, 10, -10));
            user.MainCamera.AddComponent<Camera>();
            user.WeaponCamera = Child(user.MainCamera, "WeaponCamera");
            user.WeaponCamera.AddComponent<Camera>();
            // One hundred empty slots; the array is non-empty, so Fill leaves it as it is.
            user.Player = new GameObject[100];
            Fill(user);
            user.UserName_T.text = "Enter the name you want to use in the game here";
            // The name label is moved under UserName_Ob, which Fill made inactive (it is in
            // Hidden), so it shows and hides with it.
            user.UserName_T.transform.parent = user.UserName_Ob.transform;

            var photon = Make<Photon_Z>(); photon.Version = "1.0"; Fill(photon);
            var room = Make<Room_Property>();
            View(room.gameObject);
            room.MaxPlayer_Defence = 8; room.MaxPlayer_TeamBattle = 8; room.MaxPlayer_Zombie = 12; room.MaxPlayer_ZombieIO = 10;
            room.GamePlayTime_Set = 120; room.AfterGameEndTime = 6;
            // The room gets its own 100-slot array, separate from UserSingleton's.
            room.Player = new GameObject[100];

            var stage = Make<StageObjectManager>();
            View(stage.gameObject);
            BuildStage(stage);

            var language = Make<Language>();
            language.SetLanguage_Ob = Child(language.gameObject, "SetLanguage_Ob");
            // SetLanguage_Ob is set before Fill, so Fill keeps it with its SetLanguage component.
            language.SetLanguage_Ob.AddComponent<SetLanguage>();
            Fill(language);

            var soundManager = Make<SoundManager>();
            Fill(soundManager);
            // Fill has just created every AudioSource field, so each can be set to volume 0.8
            // here.
            foreach (var f in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
                ((AudioSource)f.GetValue(soundManager)).volume = 0.8f;
            Fill(Make<Sound>());
            Fill(Make<StartPopUp>());
            var coupon = Make<Coupon>();
            // The three reward fields get the GameObject of a UISprite made through Value, so each
            // carries the shared atlas and starts inactive (the names are in Hidden).
            foreach (var n in new[] { 1, 2, 3 })
                typeof(Coupon).GetField("Reward_" + n + "_Amount_Ob").SetValue(coupon, ((Component)Value(coupon.gameObject, "Reward_" + n + "_Amount_Ob", typeof(UISprite), "Reward_" + n + "_Amount_Ob")).gameObject);
            Fill(coupon);
            var review = Make<Review>(); review.Rewards = 100; review.ReviewURL_Android = "https://store.example/review"; Fill(review);
            var facebook = Make<FacebookLike>(); facebook.Rewards = 100; facebook.FacebookURL = "https://social.example/zombietown"; Fill(facebook);
            var video = Make<Video>(); video.URL = "https://video.example/zombietown"; Fill(video);
            Fill(Make<PlayerLevel>());
            Fill(Make<ConditionPopUp>());
            Fill(Make<Rank>());
            var share = Make<Share>(); share.subject = "Zombie Town Online"; share.body = "Play Zombie Town Online with me"; Fill(share);
            Fill(Make<OtherGame>());
            // The three listed fields are left unset.
            Fill(Make<TapJoy_Ads>(), "Video_Skip", "Video_NonSkip", "OfferWall");
            var version = Make<VersionChecker>(); version.url = StoreUrl; Fill(version);

            // Runs after UserSingleton is made, because DayNight takes its camera from made.
            BuildDefence(room);

            // The dead floor lies east of the centre, away from start points, pickups and monster paths.
            var deadFloor = Child(null, "DeadFloor", new Vector3(60, 0, 0));
            // A trigger of radius 3.
            var floor = deadFloor.AddComponent<Collider>(); floor.isTrigger = true; floor.radius = 3;
            deadFloor.AddComponent<DeadFloor>();
        }

        static void BuildStage(StageObjectManager stage)
        {
            stage.EXPObject_RandomRange = 20; stage.PlayerDeadEXP_RandomRange = 3;
            // The pickups lie north of the spot where a new character stands before it plays.
            stage.ObjectPosition = Child(stage.gameObject, "ObjectPosition", new Vector3(0, 0, 30));
            // The pickups start hidden with their parent.
            stage.ObjectPosition.SetActive(false);
            // Counts pickups across all parents: 4 + 2 + 2 + 1 + 3 = 12, which sizes the
            // per-pickup arrays below.
            int count = 0;
            GameObject Parent(string name, int n, int type, int reward)
            {
                var parent = Child(stage.ObjectPosition, name);
                for (int i = 0; i < n; i++)
                {
                    // Children are named from the parent without "_Parent": EXP_0 to EXP_3,
                    // Gold_0, Gold_1, and so on. Each is a trigger of radius 0.5 whose StageObject
                    // sets type, reward and a respawn time of 5.
                    var item = Child(parent, name.Replace("_Parent", "") + "_" + i);
                    var col = item.AddComponent<Collider>(); col.isTrigger = true; col.radius = 0.5f;
                    var so = item.AddComponent<StageObject>(); so.Type = type; so.RewardValue = reward; so.ResponTime_Set = 5;
                    count++;
                }
                return parent;
            }
            stage.EXP_Parent = Parent("EXP_Parent", 4, 1, 0);
            stage.Potion_Parent = Parent("Potion_Parent", 2, 2, 0);
            stage.Gold_Parent = Parent("Gold_Parent", 2, 3, 10);
            stage.Weapon_Parent = Parent("Weapon_Parent", 1, 4, 1);
            stage.PlayerDeadEXP_Parent = Parent("PlayerDeadEXP_Parent", 3, 1, 5);
            // Arrays of count slots; since they are non-empty, Fill keeps them.
            stage.StageObject_Ob = new GameObject[count]; stage.StageObject_Vector3 = new Vector3[count]; stage.StageObject_B = new bool[count];
            stage.ResponLeaveTime_Set = new float[count]; stage.ResponLeaveTime = new float[count]; stage.Type = new int[count]; stage.RewardValue = new int[count];
            Transform Point(string name, Vector3 p) => Child(stage.gameObject, name, p).transform;
            // The defence start is 10 south of the centre, aiming 20 north. Team A starts at z -40
            // and team B at z 40, both aiming at the centre.
            stage.StartPoint_Defence = Point("StartPoint_Defence", new Vector3(0, 0, -10)); stage.StartPoint_Defence_Aim = Point("StartPoint_Defence_Aim", new Vector3(0, 0, 20));
            stage.StartPoint_TeamBattle_Team_A = Point("StartPoint_TeamBattle_Team_A", new Vector3(0, 0, -40)); stage.StartPoint_TeamBattle_Team_A_Aim = Point("StartPoint_TeamBattle_Team_A_Aim", new Vector3(0, 0, 0));
            stage.StartPoint_TeamBattle_Team_B = Point("StartPoint_TeamBattle_Team_B", new Vector3(0, 0, 40)); stage.StartPoint_TeamBattle_Team_B_Aim = Point("StartPoint_TeamBattle_Team_B_Aim", new Vector3(0, 0, 0));
            stage.StartPoint_Zombie = Point("StartPoint_Zombie", Vector3.zero); stage.StartPoint_Zombie_Aim = Point("StartPoint_Zombie_Aim", new Vector3(0, 0, 10));
            stage.StartPoint_ZombieIO = Point("StartPoint_ZombieIO", Vector3.zero); stage.StartPoint_ZombieIO_Aim = Point("StartPoint_ZombieIO_Aim", new Vector3(0, 0, 10));
            // Filled last, so the hand-made points and parents are kept.
            Fill(stage);
        }

        /// <summary>DefenceMode and DayNight start inactive; the tent is at the centre, the 30 pooled monsters in a ring around it.</summary>
        static void BuildDefence(Room_Property room)
        {
            var defence = Make<DefenceMode>();
            View(defence.gameObject);
            // DefenceMode starts inactive.
            defence.gameObject.SetActive(false);
            defence.AttackDistance = 2; defence.TowerHP_Max = 1000; defence.dist_des = 3;
            defence.Destination = Child(defence.gameObject, "Tent").transform;
            defence.MonsterPool = new GameObject[30];
            defence.ActiveMonsterAt_1 = new bool[30];
            for (int i = 0; i < 30; i++)
            {
                // Steps of 12° place 30 monsters round a full circle of radius 30: i = 0 at (0, 0,
                // 30), i = 5 at about (25.98, 0, 15), i = 15 at (0, 0, -30).
                float a = i * 12f * Mathf.Deg2Rad;
                var m = Child(defence.gameObject, "Monster_" + i, new Vector3((float)Math.Sin(a) * 30, 0, (float)Math.Cos(a) * 30));
                // Each pooled monster starts inactive.
                m.SetActive(false);
                View(m);
                m.GetComponent<PhotonView>().ObservedComponents.Add(m.transform);
                Controller(m, 2f);
                var monster = m.AddComponent<Monster>();
                monster.nvAgent = m.AddComponent<NavMeshAgent>();
                monster.nvAgent.speed = 3;
                monster.MaxHP_Set = 50; monster.DamagetoHuman = 10; monster.DamagetoTower = 20; monster.HeadShotDefence_Rate = 0.2f;
                var model = Model("Zombie_A", m);
                monster.CharacterPreFabs = model;
                monster.Animator = model.GetComponent<Animator>();
                monster.Character_Model = model.transform.Find("Model").gameObject;
                // A body capsule centred at y 1 (radius 0.6, length 2.4) and a head sphere at y
                // 2.2 (radius 0.3); the controller of height 2 lies inside the capsule.
                monster.BoxCollider = Hitbox(m, "BoxCollider", "Body", 1f, 0.6f, 2.4f);
                monster.HeadCollider = Hitbox(m, "HeadCollider", "Head", 2.2f, 0.3f);
                monster.RecommandCollider = Child(m, "RecommandCollider");
                monster.RecommandCollider.SetActive(false);
                monster.RecommandCollider.layer = LayerMask.NameToLayer("RecongnintionCollider");
                // A trigger of radius 12 on the named layer, inactive at first, whose
                // NPC_Recognition points back at its monster.
                var sight = monster.RecommandCollider.AddComponent<Collider>(); sight.isTrigger = true; sight.radius = 12;
                monster.RecommandCollider.AddComponent<NPC_Recognition>().NPC = m;
                monster.SponeFX = Child(m, "SponeFX");
                defence.MonsterPool[i] = m;
            }
            // Filled after the pool, so MonsterPool and ActiveMonsterAt_1 stay as built.
            Fill(defence);

            var npcObject = Child(defence.gameObject, "Zombie_NPC", new Vector3(20, 0, 20));
            var npc = npcObject.AddComponent<Zombie_NPC_DefeceMode>();
            // The NPC is added directly, not through Make.
            npc.Controller = Controller(npcObject, 2f);
            npc.nvAgent = npcObject.AddComponent<NavMeshAgent>();
            npc.nvAgent.speed = 3;
            npc.TraceDist = 20; npc.AttackDist = 2; npc.Gravity = 0.5f; npc.CurHP = npc.MaxHP = 100; npc.AttackPower = 10; npc.DamageColorChangeTime_Set = 0.3f;
            npc.CharacterPreFabs = Model("Zombie_B", npcObject);
            npc.Animator = npc.CharacterPreFabs.GetComponent<Animator>();
            npc.Character_Model = npc.CharacterPreFabs.transform.Find("Model").gameObject;
            npc.HeadCollider = Hitbox(npcObject, "HeadCollider", "Head", 2.2f, 0.3f);
            npc.BodyCollider = Hitbox(npcObject, "BodyCollider", "Body", 1f, 0.6f, 2.4f);
            // Player_Ob is skipped and left unset.
            Fill(npc, "Player_Ob");
            // Entered in made by hand, so later Fills point fields of this type at this NPC.
            made[typeof(Zombie_NPC_DefeceMode)] = npc;

            var dayNight = Make<DayNight>();
            dayNight.gameObject.SetActive(false);
            dayNight.MainLight = Child(dayNight.gameObject, "MainLight");
            dayNight.MainLight.AddComponent<Light>();
            // Reads UserSingleton from made; if it had not been made yet, this lookup would throw.
            dayNight.MainCamera = ((UserSingleton)made[typeof(UserSingleton)]).MainCamera;
            Fill(dayNight);
            room.DefenceMode_Ob = defence.gameObject;
            room.DayNight_Ob = dayNight.gameObject;
            // The room is filled last, after its DefenceMode and DayNight objects are assigned.
            Fill(room);
        }

        /// <summary>
        /// A controller from the feet up to the height, inside the body hitbox, so that a ray from outside meets the
        /// hitbox first. A character's reaches above its camera (2.3), so its own rays start inside it.
        /// </summary>
        static CharacterController Controller(GameObject owner, float height)
        {
            var controller = owner.AddComponent<CharacterController>();
            controller.height = height;
            // Centring at half the height makes the capsule span from the feet (y 0) to the
            // height: 0 to 2 for height 2.
            controller.center = new Vector3(0, height / 2, 0);
            return controller;
        }

        /// <summary>A hit collider at that height: a sphere, or an upright capsule of the length given.</summary>
        static GameObject Hitbox(GameObject owner, string name, string tag, float y, float radius, float length = 0)
        {
            var go = Child(owner, name, new Vector3(0, y, 0));
            go.tag = tag;
            // A positive length makes an upright capsule of that height; otherwise a plain
            // collider is added.
            if (length > 0) go.AddComponent<CapsuleCollider>().height = length;
            else go.AddComponent<Collider>();
            // The radius goes on whichever collider was added.
            go.GetComponent<Collider>().radius = radius;
            return go;
        }

        /// <summary>A character model: the Animator with its attack clip, the model, the bones Make_PCAsset finds.</summary>
        static GameObject Model(string name, GameObject parent)
        {
            var root = Child(parent, name);
            var animator = root.AddComponent<Animator>();
            // The attack clip lasts 0.4 s, with AttackStart at 0.01, Impack at 0.15 and AttackEnd
            // at 0.4, stored under "Shoot_b".
            var attack = new AnimationClipData { length = 0.4f };
            attack.events.Add((0.01f, "AttackStart", 0));
            attack.events.Add((0.15f, "Impack", 0));
            attack.events.Add((0.4f, "AttackEnd", 0));
            animator.clips["Shoot_b"] = attack;
            root.AddComponent<CharacterAssetPrefabs>();
            Child(root, "Model").AddComponent<SkinnedMeshRenderer>();
            // Names ending in "A" (Human_A, Zombie_A) get the first bone chain; all others get the
            // second.
            string bones = name.EndsWith("A")
                ? "Hips_jnt/Spine_jnt/Spine_jnt 1/Chest_jnt/Shoulder_Right_jnt/Arm_Right_jnt/Forearm_Right_jnt/Hand_Right_jnt"
                : "Root_jnt/Hips_jnt/Body_jnt/Spine_jnt/UpperArm_Right_jnt/LowerArm_Right_jnt/Hand_Right_jnt";
            var bone = root;
            // Each bone is nested under the previous one, making a single deep path such as
            // Zombie_A/Hips_jnt/Spine_jnt/….
            foreach (var part in bones.Split('/')) bone = Child(bone, part);
            return root;
        }

        static void RegisterPrefabs()
        {
            foreach (var name in new[] { "Human_A", "Human_B", "Zombie_A", "Zombie_B" })
            {
                // The four models are built through EngineDriver.Build and registered under
                // "Character_Prefabs/", each with isMonster false.
                var model = EngineDriver.Build(() => Model(name, null));
                model.GetComponent<CharacterAssetPrefabs>().isMonster = false;
                EngineDriver.RegisterPrefab("Character_Prefabs/" + name, model);
            }
            foreach (var name in new[] { "Rifle", "Handgun", "SniperRifle", "Knife", "RocketLauncher", "Axe" })
                EngineDriver.RegisterPrefab("Weapon/" + name, EngineDriver.Build(() => { var w = Child(null, name); Child(w, "MuzzlePosition", new Vector3(0, 0, 0.5f)); return w; }));
            EngineDriver.RegisterPrefab("Character", EngineDriver.Build(Character));
        }

        /// <summary>The networked player: PhotonView, PlayerController_Z, CharacterController, hit colliders, melee trigger, name and rank labels.</summary>
        static GameObject Character()
        {
            var root = new GameObject("Character");
            root.AddComponent<PhotonView>().ObservedComponents.Add(root.transform);
            // The controller spans 0 to 2.4. The head sphere covers 2.3 to 2.9, and the body
            // capsule, centred at 1.2 with length 2.6, covers -0.1 to 2.5.
            var controller = Controller(root, 2.4f);
            var pc = root.AddComponent<PlayerController_Z>();
            pc.Controller = controller;
            pc.MuzzleTimeSetting = 0.1f; pc.RunSpeedSetting = 1; pc.JumpTime_Set = 0.5f; pc.JumpDistance_Set = 1; pc.DamageColorChangeTime_Set = 0.3f;
            pc.DamageDecalTime = 0.5f; pc.AssistTime_Set = 10; pc.DeadingTime = 3; pc.Hit_Text_Time_Set = 1;
            pc.HeadCollider = Hitbox(root, "HeadCollider", "Head", 2.6f, 0.3f);
            pc.BodyCollider = Hitbox(root, "BodyCollider", "Body", 1.2f, 0.6f, 2.6f);
            // The melee trigger sits 1 ahead at height 2, radius 1, and its MeleeAttackCol points
            // back at the character.
            pc.MeleeCollider = Child(root, "MeleeCollider", new Vector3(0, 2, 1));
            pc.MeleeCollider.layer = LayerMask.NameToLayer("MeleeAttackCollider");
            var melee = pc.MeleeCollider.AddComponent<Collider>(); melee.isTrigger = true; melee.radius = 1;
            pc.MeleeCollider.AddComponent<MeleeAttackCol>().Player = root;
            pc.PlayerName_Ob = Child(root, "PlayerName_Ob", new Vector3(0, 3, 0));
            pc.PlayerName = Child(pc.PlayerName_Ob, "PlayerName").AddComponent<UILabel>();
            pc.PlayerRank = Child(pc.PlayerName_Ob, "PlayerRank").AddComponent<UILabel>();
            // The rank label starts hidden; the name label shows.
            pc.PlayerRank.gameObject.SetActive(false);
            // Three slots for decals and their timers, and eight for the names and times of
            // players who hit this one.
            pc.PCDecal = new GameObject[3]; pc.Decal_BackGround = new GameObject[3]; pc.DecalTime = new float[3]; pc.DecalTime_BackGround = new float[3];
            pc.HitMePlayerName = new string[8]; pc.HitMeTime = new float[8];
            return root;
        }
    }
}
