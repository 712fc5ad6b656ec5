/*
 * Shows one story act as a selectable tile. InitActView stores the act id, decides whether the act
 * is blocked and whether the arrow marks it as the highest unlocked act, then draws the label and
 * thumbnail and toggles the lock mask. Pressing the tile opens the act's missions. Pressing the
 * mask shows a warning instead.
 */
using Core;
using Game;
using Metrics;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interface {
    public class ActView : MonoBehaviour {
        [SerializeField]
        private Text m_LblAct;
        [SerializeField]
        private Image m_ImgActBackground;
        [SerializeField]
        private Image m_ImgActFrame;

        [SerializeField]
        private GameObject m_LockedMask;

        [SerializeField]
        private GameObject m_AnimatedArrow;

        private bool m_ActBlocked;

        private int m_ActId;

        public void InitActView(int actId, bool forcedBlocked = false) {
            m_ActId = actId;

            // A forced block overrides progress; otherwise only ids above the highest unlocked act
            // are blocked, so with maxUnlockedAct 2, acts 0 to 2 are open and act 3 is blocked.
            if (forcedBlocked)
                m_ActBlocked = forcedBlocked;
            else
                m_ActBlocked = m_ActId > (PlayerManager.Instance.maxUnlockedAct);

            if (m_ActId == PlayerManager.Instance.maxUnlockedAct)
                m_AnimatedArrow.SetActive(true);
            else
                m_AnimatedArrow.SetActive(false);

            RenderAct();

            m_LockedMask.SetActive(m_ActBlocked);
        }

        private void RenderAct() {
            // The number is one-based and zero-padded, so act id 0 shows the localized ACT text
            // followed by 01.
            m_LblAct.text = Language.Get("ACT")+" "+(m_ActId+1).ToString("00");
            // Thumbnails are indexed directly by act id, so actsThumbs needs an entry for every id
            // passed in.
            m_ImgActBackground.sprite = BattlePreviewManager.instance.actsThumbs[m_ActId];
        }

        public void ActPressed() {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            Singleton<AnalyticsHelper>.instance.LogEvent("ActView", "ActPressed", "Act_"+m_ActId);
            Core.Singleton<GameModeView>.instance.ShowActMissions(m_ActId);
        }

        public void LockedMaskPressed() {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();
            Singleton<AnalyticsHelper>.instance.LogEvent("ActView", "ActPressed", "Act_"+m_ActId+ "_Blocked");
            // Ids at or past the number of story acts in the database get the coming-soon message
            // rather than the blocked one.
            if(m_ActId >= Game.DataManager.Instance.gameDatabase.storyActs.Count) {
                MenuManager.instance.ShowWarningMessage(Language.Get("COMING_SOON"), 2.0f);
            }
            else {
                MenuManager.instance.ShowWarningMessage(Language.Get("BLOCKED_ACT"), 2.0f);
            }
        }
    }

}
