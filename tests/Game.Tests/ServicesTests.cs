/*
 * Checks that game actions reach outside services, read back as exact lines in Engine.log and as
 * entries in Application.openedURLs. Each test boots, triggers a menu action or an application
 * pause, and matches strings exactly, so changing a log format breaks these tests.
 */
using System.Collections.Generic;
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Analytics, notifications, leaderboard and community reach their stand-ins (the ads: ShopTests' wheel).</summary>
    public class ServicesTests : GameTest
    {
        [Fact]
        public void BootAndACardPurchaseReachGoogleAnalyticsAndFacebook()
        {
            Boot();
            Assert.Contains("[GA] StartSession", Engine.log);
            Assert.Contains("[GA] LogScreen Splash", Engine.log);
            Card card = player.fieldCards.collection[0];
            MenuManager.instance.ShowBuyCardPopUp(card, 5, 100);
            Find<BuyCardPopUp>().BuyBtnClicked();
            // Buying 5 units for 100 credits logs one spend event and one shop event, and the shop
            // event's item name embeds the card id and the unit count.
            Assert.Contains("[FB] LogAppEvent fb_mobile_spent_credits 100 {mygame_purchased_item=BuyCard}", Engine.log);
            Assert.Contains("[GA] LogEvent Shop BuyShipOfferWithCredits Ship_" + card.id + "_Units_5 100", Engine.log);
        }

        [Fact]
        public void PausingSchedulesRemindersAndResumingCancelsThem()
        {
            Boot();
            player.AddCrateToTheQueene(CrateType.Rare, 0);
            // The log is cleared so the asserts see only the notification lines from the pause and
            // resume below.
            Engine.log.Clear();
            Engine.SendApplicationPause(true);
            Engine.SendApplicationPause(false);
            Assert.Contains(Engine.log, l => l.StartsWith("[Notification] Register") && l.EndsWith("NOTIFICATION_NEXT_DAY"));
            Assert.Contains(Engine.log, l => l.StartsWith("[Notification] Register") && l.EndsWith("NOTIFICATION_CRATE_WAITING"));
            // Resuming must be logged last, so the cancel comes after both registrations.
            Assert.Equal("[Notification] CancelAll", Engine.log[Engine.log.Count - 1]);
        }

        [Fact]
        public void CrateRemindersSwitchedOffInTheShopAreNotScheduled()
        {
            Boot();
            player.AddCrateToTheQueene(CrateType.Rare, 0);
            MenuManager.instance.ShowShopMenu();
            // Here AskUserPermission switches crate reminders off, which is stored as cratesNotif
            // 0. The next-day reminder is still registered on pause.
            Find<ShopViewManager>().AskUserPermission();
            Engine.SendApplicationPause(true);
            Assert.Equal(0, PlayerPrefs.GetInt("cratesNotif"));
            Assert.DoesNotContain(Engine.log, l => l.EndsWith("NOTIFICATION_CRATE_WAITING"));
            Assert.Contains(Engine.log, l => l.StartsWith("[Notification] Register") && l.EndsWith("NOTIFICATION_NEXT_DAY"));
        }

        [Fact]
        public void CrownVictoriesSubmitTheTotalStarsToTheLeaderboard()
        {
            Boot();
            player.IncrementCrownVictories(3);
            player.IncrementCrownVictories(2);
            // The submitted score is the running total, first 3 and then 3 + 2 = 5.
            Assert.Contains("[CloudOnce] SubmitScore TopCommanders 3", Engine.log);
            Assert.Contains("[CloudOnce] SubmitScore TopCommanders 5", Engine.log);
        }

        [Fact]
        public void CommunityButtonsOpenTheirPagesKTPlayAndTheShareSheet()
        {
            Boot();
            MenuManager.instance.ActiveTab(3);
            MenuManager.instance.TabClicked(3);
            CommunityViewManager community = Find<CommunityViewManager>();
            community.BtnFeedbackClicked();
            community.BtnGoToDiscord();
            community.BtnGoToKTPlay();
            community.BtnInviteFriends();
            // HideReviewPopUp(1) is expected to open the store page, the third URL in the list.
            MenuManager.instance.HideReviewPopUp(1);
            Assert.Equal(new List<string> { "https://www.reddit.com/r/twinshooter/", "https://discord.gg/4jbqrrH", "http://play.google.com/store/apps/details?id=" + Application.identifier }, Application.openedURLs);
            Assert.Contains("[KTPlay] Show", Engine.log);
            Assert.Contains("[NativeShare] Share LBL_SHARE_TITLE: LBL_SHARE_MESSAGE", Engine.log);
            // Opening settings is expected to remove the community view, so Find returns null.
            OpenSettings();
            Assert.Null(Find<CommunityViewManager>());
        }
    }
}
