/*
 * Fills the list of act tiles and moves the scroll content so a chosen entry comes into view.
 * InitActsView sets up the tiles, then snaps to the transform at the index of the player's highest
 * unlocked act. SnapTo jumps straight to a target. ScrollReposition instead nudges the content by
 * one card height when the target lies beyond the upper or lower half of the viewport.
 */
using Core;
using Data;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interface {
    public class ActsViewManager : MonoBehaviour {
        [SerializeField]
        private List<ActView> m_StoryActs;
        [SerializeField]
        private RectTransform[] m_MissionsTransforms;
        [Header("ScrollRect Stuff")]
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private RectTransform contentPanel;

        private int m_NActs;

        public void InitActsView() {
            var nStoryActs = DataManager.Instance.gameDatabase.storyActs.Count;

            // Tiles are filled in reverse, so slot 0 gets act 4 and slot 4 gets act 0; m_StoryActs
            // needs at least five entries.
            for (int i = 0; i < 5; i++) { 
                m_StoryActs[i].InitActView(4 - i);
            }

            SnapTo(PlayerManager.Instance.maxUnlockedAct);
        }

        #region SnapTo() functions

        public void ScrollReposition(RectTransform obj) {
            Vector2 viewportLocalPosition = scrollRect.transform.InverseTransformPoint(obj.transform.position);
            float viewRectHeight = scrollRect.GetComponent<RectTransform>().rect.height;
            float cardRectSize = obj.rect.height;

            // Positions are in the scroll rect's local space, so with a view height of 800 a card
            // at y 450 is past the 400 limit and the content moves down by one card height.
            if (viewportLocalPosition.y > viewRectHeight / 2) {
                contentPanel.localPosition = new Vector2(contentPanel.localPosition.x, contentPanel.localPosition.y - cardRectSize);
            }
            if (viewportLocalPosition.y < (-viewRectHeight / 2)) {
                contentPanel.localPosition = new Vector2(contentPanel.localPosition.x, contentPanel.localPosition.y + cardRectSize);
            }
        }

        public void ScrollReposition(int missionId) {
            // Below 9 the next transform is checked, so mission 3 uses entry 4; from 9 on, the
            // mission's own entry is used.
            if(missionId < 9)
                ScrollReposition(m_MissionsTransforms[missionId+1]);
            else
                ScrollReposition(m_MissionsTransforms[missionId]);
        }

        public void SnapTo(int missionId) {
            SnapTo(m_MissionsTransforms[missionId]);
        }

        public void SnapTo(RectTransform target)
        {
            // Layout is rebuilt first so the positions read below match the current layout.
            Canvas.ForceUpdateCanvases();

            // Subtracting the target's position from the content's, both in scroll rect space,
            // shifts the content so the target lands on the scroll rect's local origin.
            contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        }

        #endregion
    }


}
