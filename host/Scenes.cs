/*
 * Registers the four scene builders with Engine under indexes 0 to 3, resets Engine with the data
 * folder and seed, then loads scene 0. Each builder makes root GameObjects through Root. It gives
 * their serialized arrays blank entries through Sized and sets private fields by name through
 * Engine.SetField. The order of roots matters in BuildGame, where CardViewManager is created
 * before BattleManager. Hand and Stars build the nested objects that BattleManager and GameManager
 * are given.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Data;
using Game;
using Game.AI;
using Interface;
using Metrics;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The builders of the scenes the code loads: the root objects a scene file would hold, made from the
    /// project's classes, with the values the code reads. The engine stand-in fills the rest.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Resources name of the database asset: Menu and Loader load it directly, while Game hands
        /// only the name to GameManager.
        /// </summary>
        const string DatabaseName = "Database";

        /// <summary>
        /// Starts the program as Unity does: scene 0, with its own data folder and random seed.
        /// </summary>
        public static void Boot(string persistentDataPath, int seed = 0)
        {
            // All four builders are registered before the load at the end of Boot, which builds
            // scene 0 through BuildMenu.
            Engine.RegisterScene(0, "Menu", BuildMenu);
            Engine.RegisterScene(1, "Game", BuildGame);
            Engine.RegisterScene(2, "Starter", BuildStarter);
            Engine.RegisterScene(3, "Loader", BuildLoader);
            Engine.Reset(persistentDataPath, seed);
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// The object takes the component type's name unless a name is given, e.g.
        /// Root&lt;Loader&gt;() makes an object called Loader.
        /// </summary>
        static T Root<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }

        /// <summary>
        /// Gives each array field of a scene's table (sprites, renders, colours) the given number of blank entries.
        /// </summary>
        static T Sized<T>(T target, int count) where T : Component
        {
            // Walks from the component's own type up through its bases and stops before
            // MonoBehaviour, so inherited arrays are sized too. DeclaredOnly keeps each level's
            // fields from being visited twice. Only arrays Unity serializes (public, or marked
            // SerializeField) are touched.
            for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.FieldType.IsArray && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        Type element = field.FieldType.GetElementType();
                        Array array = Array.CreateInstance(element, count);
                        // Component elements each get a new GameObject named after the element
                        // type. Other elements come from Activator with non-public constructors
                        // allowed, so value types get their defaults.
                        for (int i = 0; i < count; i++)
                            array.SetValue(typeof(Component).IsAssignableFrom(element) ? new GameObject(element.Name).AddComponent(element) : Activator.CreateInstance(element, true), i);
                        // Any array already in the field is replaced, not extended: count 3 on a
                        // table with sprites and colours gives 3 of each.
                        field.SetValue(target, array);
                    }
            return target;
        }

        /// <summary>
        /// The views a scene lists in one array field, each on its own object.
        /// </summary>
        static T[] Views<T>(int count) where T : Component
        {
            // Unlike Sized, the caller stores the result with Engine.SetField, which suits fields
            // needing their own count or a list built from it.
            T[] views = new T[count];
            for (int i = 0; i < count; i++)
                views[i] = Root<T>();
            return views;
        }

        static void BuildMenu()
        {
            // The menu's data manager gets the database asset loaded by name from Resources.
            Engine.SetField(Root<DataManager>(), "m_Database", Resources.Load<Database>(DatabaseName));
            Root<PlayerManager>();
            AnalyticsHelper analytics = Root<AnalyticsHelper>();
            // The analytics component sits on the helper's own object.
            Engine.SetField(analytics, "m_GoogleAnalytics", analytics.gameObject.AddComponent<GoogleAnalyticsV4>());
            Root<AudioController>();
            Root<UnbiasedTime>();
            Root<Purchaser>();
            Sized(Root<BattlePreviewManager>(), 10);
            // Sized gives every array of the menu the same 5 entries. Arrays needing another count
            // are set afterwards, as the 9 status bar tooltips are here.
            MenuManager menu = Sized(Root<MenuManager>(), 5);
            Engine.SetField(menu, "m_StatusBarToolTip", Views<ToolTipBoxDescription>(9));
            // A field ending in ToAnim gets a named object carrying a CanvasGroup. A field ending
            // in PopUp (any case) that holds a component only gets an inactive object of its type
            // created; the field itself is not assigned.
            foreach (FieldInfo field in typeof(MenuManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.Name.EndsWith("ToAnim"))
                    field.SetValue(menu, Root<CanvasGroup>(field.Name).gameObject);
                // The pop-ups it shows through ShowBg stay off until shown.
                else if (field.Name.EndsWith("PopUp", StringComparison.OrdinalIgnoreCase) && typeof(Component).IsAssignableFrom(field.FieldType))
                    new GameObject(field.FieldType.Name).AddComponent(field.FieldType).gameObject.SetActive(false);
            // ModeSelectionView and NetworkManager each get their own one-entry tips list.
            Engine.SetField(Sized(Root<ModeSelectionView>(), 3), "m_CacheTips", new List<string> { "TIP_1" });
            // The story acts list wraps 5 act views, while the manager's other arrays get 10
            // entries from Sized.
            Engine.SetField(Sized(Root<ActsViewManager>(), 10), "m_StoryActs", new List<ActView>(Views<ActView>(5)));
            Engine.SetField(Root<ActMissionsView>(), "m_Missions", Views<MissionReducedView>(10));
            // Sized runs first, so m_PlayerFieldCards already holds 4 card views for the loop.
            // Each card gets a level-up arrow Image whose BlinkImage toggles that same Image.
            MissionViewManager preview = Sized(Root<MissionViewManager>(), 4);
            foreach (FieldCardReducedView card in Engine.GetField<FieldCardReducedView[]>(preview, "m_PlayerFieldCards"))
            {
                UnityEngine.UI.Image arrow = Root<UnityEngine.UI.Image>("ArrowLvlUp");
                Engine.SetField(arrow.gameObject.AddComponent<BlinkImage>(), "m_ImageToToggle", arrow);
                Engine.SetField(card, "m_ArrowLvlUp", arrow);
            }
            ShopViewManager shop = Root<ShopViewManager>();
            Engine.SetField(shop, "m_CargoCrates", Views<CargoCrateView>(3));
            Engine.SetField(shop, "m_DailyDeal", Views<DailyDealView>(6));
            Engine.SetField(shop, "m_CreditsPack", Views<CreditsStoreView>(3));
            Engine.SetField(shop, "m_InAppProducts", Views<InAppView>(14));
            // Each of the 7 limited crate offers is itself sized to 3 entries per array before the
            // array is stored.
            Engine.SetField(shop, "m_ArenaLimitedCrates", Array.ConvertAll(Views<LimitedCrateOffer>(7), offer => Sized(offer, 3)));
            Engine.SetField(Root<CratesSectionView>(), "m_CrateSlots", Views<SlotCrateView>(4));
            Root<CratesTutorial>().gameObject.SetActive(false);
            // After the collection's 5 toggles are made, the first is switched on so one tab
            // starts selected.
            Engine.GetField<UnityEngine.UI.Toggle[]>(Sized(Root<CollectionViewManager>(), 5), "m_Toggles")[0].isOn = true;
            Sized(Root<FieldCardsCollectionFilteredView>(), 17);
            Sized(Root<FrigateCardsCollectionView>(), 6);
            Sized(Root<DetailedFieldCardOverview>(), 10);
            Sized(Root<DetailedFrigateOverview>(), 10);
            Sized(Root<DeckViewManager>(), 4);
            Sized(Root<PlayerLvlUpView>(), 6);
            Sized(Root<GameEventViewManager>(), 2);
            Sized(Root<SpriteAnimation>(), 2);
            Root<FortuneWheelManager>();
            Engine.SetField(Root<NetworkManager>(), "m_CacheTips", new List<string> { "TIP_1" });
            Root<SplashView>();
            Sized(Root<PortraitViewManager>(), 48);
            Sized(Root<MenuSettingsView>(), 2);
            Sized(Root<OnboardingView>(), 4);
            Sized(Root<CollectionTutorial>(), 4).gameObject.SetActive(false);
            // The result view's fader is an ImageFadeInOut on a separate Image object named Fader.
            Engine.SetField(Sized(Root<BattleResultAndRewardView>(), 4), "m_Fader", Root<UnityEngine.UI.Image>("Fader").gameObject.AddComponent<ImageFadeInOut>());
            Engine.SetField(Root<RewardSummaryView>(), "m_Rewards", new List<SimplifiedRewardView>(Views<SimplifiedRewardView>(8)));
        }

        static void BuildGame()
        {
            // The battle camera looks down on the field (GameArea's plane) from where its intro tween ends.
            Root<Camera>("Main Camera").transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Vector3 cameraEnd = new Vector3(0f, 8.66f, 0f);
            GameManager gameManager = Root<GameManager>();
            Engine.SetField(gameManager, "m_DatabaseName", DatabaseName);
            // The start is 4 units above the end, so the intro goes from (0, 12.66, 0) down to (0,
            // 8.66, 0).
            Engine.SetField(gameManager, "m_CameraStart", cameraEnd + Vector3.up * 4f);
            Engine.SetField(gameManager, "m_CameraEnd", cameraEnd);
            Engine.SetField(gameManager, "m_PlayerStars", Stars(PlayerType.Human));
            Engine.SetField(gameManager, "m_EnemyStars", Stars(PlayerType.Cpu));
            // Each result star controller gets 3 entries in each of its arrays.
            Engine.SetField(gameManager, "m_BRHumanStars", Sized(Root<StarFxController>("Human Result Stars"), 3));
            Engine.SetField(gameManager, "m_BRCpuStars", Sized(Root<StarFxController>("Cpu Result Stars"), 3));
            // The card views' manager wakes first: BattleManager's Awake fills the hand through it.
            Engine.SetField(Sized(Root<CardViewManager>(), 4), "m_TimeLeftThreshold", 0.1f);
            // Hand(4) gives as many card views as the 4 entries Sized gave CardViewManager.
            Engine.SetField(Root<BattleManager>(), "m_CardViews", Hand(4));
            Sized(Root<NarrativeMessage>(), 4);
            Sized(Root<SpriteAnimation>(), 2);
            Sized(Root<HandAnimator>(), 4);
            Root<InGameMenuBtn>();
            Root<TauntMenuButton>();
            GameArea area = Root<GameArea>();
            Engine.SetField(area, "m_PlayerTauntMessage", Root<TauntMessageView>("Player Taunt"));
            Engine.SetField(area, "m_CpuTauntMessage", Root<TauntMessageView>("Cpu Taunt"));
            // The area render is sized to 3 and made inactive before GameArea stores it as its
            // render prefab, so the template itself does not run as a live object.
            AreaRender areaRender = Sized(Root<AreaRender>(), 3);
            areaRender.gameObject.SetActive(false);
            Engine.SetField(area, "m_AreaRenderPrefab", areaRender);
            // Taken from the screen size at build time.
            Engine.SetField(area, "m_ReferenceResolution", new Vector2(Screen.width, Screen.height));
            Engine.SetField(area, "m_Lanes", 3);
            // 0.8 matches the height Hand gives the card drop area, 80% of the screen.
            Engine.SetField(area, "m_FieldAmount", 0.8f);
            Engine.SetField(area, "m_DeployThreshold", 0.5f);
            Engine.SetField(area, "m_ExtraDeployThreshold", 0.1f);
            Engine.SetField(area, "m_EmptyDeployThreshold", 0.2f);
            Engine.SetField(area, "m_NoDeployThreshold", 0.05f);
            Root<CpuController>();
            Root<GameCamera>();
            Root<InGameNetworkManager>();
        }

        /// <summary>
        /// The hand: a card view per card of a deck along the bottom of the screen, each dropping its card on the field's
        /// part of the screen (the field's share of the height, as GameArea's m_FieldAmount).
        /// </summary>
        static List<CardView> Hand(int count)
        {
            // The drop area is centred on the screen at 80% of its height. With a height of 1000,
            // it is 800 tall around 500, so it spans 100 to 900.
            RectTransform field = Root<RectTransform>("Card Drop Area");
            field.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            field.sizeDelta = new Vector2(Screen.width, Screen.height * 0.8f);
            List<CardView> hand = new List<CardView>(Views<CardView>(count));
            for (int i = 0; i < count; i++)
            {
                hand[i].gameObject.AddComponent<Drag>();
                // Card i sits at the centre of its share of the width, 5% up from the bottom. With
                // count 4 and width 800, x is 100, 300, 500 and 700.
                hand[i].transform.position = new Vector3(Screen.width * (i + 0.5f) / count, Screen.height * 0.05f, 0f);
                // All card views share the one drop area.
                Engine.SetField(hand[i], "m_GameArea", field);
            }
            return hand;
        }

        /// <summary>
        /// The star a frigate's lost hull third sends flying to the other side's count: three stars, each with its path.
        /// </summary>
        static HullStarsAnimator Stars(PlayerType owner)
        {
            // Named after the owner, e.g. "Human Stars".
            HullStarsAnimator stars = Root<HullStarsAnimator>(owner + " Stars");
            Engine.SetField(stars, "m_Group", stars.gameObject.AddComponent<CanvasGroup>());
            Engine.SetField(stars, "m_Owner", owner);
            // Each of the three transform arrays gets 3 new Star objects. The int array only sets
            // the count, and its zero values go unused.
            foreach (string field in new[] { "m_StarsTransforms", "m_StarsInitTransforms", "m_StarsFinalTransforms" })
                Engine.SetField(stars, field, Array.ConvertAll(new int[3], i => new GameObject("Star").transform));
            return stars;
        }

        /// <summary>
        /// The Starter scene's loader is flagged as the starter screen, while the Loader scene's
        /// loader gets the database asset instead.
        /// </summary>
        static void BuildStarter()
        {
            Engine.SetField(Root<Loader>(), "m_StarterScreen", true);
        }

        static void BuildLoader()
        {
            Engine.SetField(Root<Loader>(), "m_Database", Resources.Load<Database>(DatabaseName));
        }
    }
}
