/*
 * Checks the story campaign at two levels. Through the menu views, act 0's mission list must lock
 * what lies past the player's frontier, and the frontier mission's battle button must open the
 * Game scene as an offline campaign battle. Through the player object, completing missions must
 * move the frontier only from the frontier mission onward, and a relaunch must rebuild the rewards
 * of completed missions. Complete and Frontier are helpers over the static player, called in
 * sequence with Boot between steps to check what survives a relaunch.
 */
using System.Collections.Generic;
using Data;
using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The story campaign: acts, their missions, a mission's battle, and the frontier a win moves.</summary>
    public class CampaignTests : GameTest
    {
        [Fact]
        public void AnActListsItsMissionsAndTheFrontierOneStartsItsBattle()
        {
            Boot();
            FinishTutorial();
            Find<ModeSelectionView>().CampaignBtnClicked();
            // The five act views show acts 4..0; only the player's act is open.
            List<ActView> acts = Engine.GetField<List<ActView>>(Find<ActsViewManager>(), "m_StoryActs");
            // acts[4] shows act 0, which is open; acts[3] shows act 1, still locked.
            Assert.False(Engine.GetField<GameObject>(acts[4], "m_LockedMask").activeSelf);
            Assert.True(Engine.GetField<GameObject>(acts[3], "m_LockedMask").activeSelf);

            // The won missions and the frontier are open, the rest locked.
            acts[4].ActPressed();
            ActMissionsView list = Find<ActMissionsView>();
            MissionReducedView[] missions = Engine.GetField<MissionReducedView[]>(list, "m_Missions");
            // One tile per mission of act 0 in the database.
            Assert.Equal(database.storyActs[0].actMissions.Count, missions.Length);
            int frontier = player.maxUnlockedMission;
            for (int i = 0; i < missions.Length; i++)
            {
                Assert.True(missions[i].gameObject.activeSelf);
                // Numbers are two digits from 01: tile 0 shows "01" and tile 9 shows "10".
                Assert.Equal((i + 1).ToString("00"), Engine.GetField<Text>(missions[i], "m_LblMissionNumber").text);
                // With the frontier at 2, tiles 0 to 2 are unmasked, tiles 3 and up are masked,
                // and the arrow shows on tile 2 alone.
                Assert.Equal(i > frontier, Engine.GetField<GameObject>(missions[i], "m_BlockedMask").activeSelf);
                Assert.Equal(i == frontier, Engine.GetField<GameObject>(missions[i], "m_AnimatedArrow").activeSelf);
            }

            // Three seconds with the list open must log no exception.
            Engine.RunSeconds(3);
            Assert.False(Logged("[Exception]"));

            list.MissionPressed(frontier);
            MissionDetailedView mission = Find<MissionDetailedView>();
            Assert.True(Engine.GetField<GameObject>(mission, "m_BattleBtn").activeSelf);
            mission.BattleBtnClicked();
            // One frame is enough for the Game scene to be active.
            Engine.RunFrames(1);

            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // The active mission is act 0 at the frontier that was pressed.
            Assert.Equal((0, frontier), (player.activeActMission.actId, player.activeActMission.missionId));
            Assert.Equal(GameMode.OfflineCampaign, player.gameMode);
            Assert.True(player.playingCampaign);
            // An app-event log line for an offline battle is written when the battle starts.
            Assert.Contains(Engine.log, line => line.StartsWith("[FB] LogAppEvent OFFLINE_BATTLE"));
        }

        static void Complete(int act, int mission)
        {
            // The active mission is set first because CompleteStoryMission takes no arguments.
            player.SetActiveActMission(act, mission);
            player.CompleteStoryMission();
        }

        static (int, int) Frontier()
        {
            return (player.maxUnlockedAct, player.maxUnlockedMission);
        }

        [Fact]
        public void OnlyTheFrontierMissionMovesProgressAndABootRebuildsItWithItsRewards()
        {
            Boot();
            // Completing (0, 0) moves the frontier to (0, 1); completing (0, 0) again, or (0, 5)
            // ahead of the frontier, leaves it there and does not mark (0, 5).
            Complete(0, 0);
            Assert.Equal((0, 1), Frontier());
            Complete(0, 0);
            Complete(0, 5);
            Assert.Equal((0, 1), Frontier());
            Assert.False(player.MissionCompleted(0, 5));

            // Missions 1 to 9 in order; after the tenth mission of act 0 the frontier moves to (1,
            // 0).
            for (int mission = 1; mission < 10; mission++)
                Complete(0, mission);
            Assert.Equal((1, 0), Frontier());
            // Portrait and frigate rewards are not granted before a relaunch.
            Assert.False(player.PortraitUnlocked(0, 1));
            Assert.False(player.FrigateUnlocked(3));

            // The next launch reads "StoryMode" and grants the avatar and frigate of every completed mission.
            Boot();
            Assert.Equal((1, 0), Frontier());
            // The reloaded player is out of the tutorial.
            Assert.False(player.inTutorial);
            Assert.True(player.PortraitUnlocked(0, 1));
            Assert.True(player.FrigateUnlocked(3));
            Assert.True(player.FrigateUnlocked(2));

            // The last mission of the last act is marked but the frontier stays on it.
            for (int mission = 0; mission < 10; mission++)
                Complete(1, mission);
            // Completing act 1's missions 0 to 9 leaves the frontier at (1, 9).
            Assert.Equal((1, 9), Frontier());
            Assert.True(player.MissionCompleted(1, 9));
        }
    }
}
