/*
 * Shows one game event's card: two off-screen crate models rendered into RawImages, plus the
 * event's name, box progress and timer. InitEventView must run first because every other method
 * reads the stored event. RenderEventInfo picks which panels are visible from the event's closed
 * and completed flags, and RefreshEventTime writes the countdown into whichever label suits the
 * current state.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Interface
{
    public class GameEventView : MonoBehaviour
    {
        [Header("Block Objects")]
        [SerializeField] private GameObject m_TimeObj;
        [SerializeField] private GameObject m_ProgressObj;
        [SerializeField] private GameObject m_NameObj;
        [SerializeField] private bool m_ShowEventName;

        [Header("Name Box")]
        [SerializeField] private Text m_EventName;
        [SerializeField] private Image m_EventBackground;

        [Header("Event Completed stuff")]
        [SerializeField] private GameObject m_DisableMask;
        [SerializeField] private Text m_LblTimeToReady;

        [Header("Event Completion variant 2")]
        [SerializeField] private GameObject m_EventCompletion;
        [SerializeField] private Text m_LblNextIn;

        [Header("Box")]
        [SerializeField] private Text m_LblBoxes;
        [SerializeField] private Image m_ImgBoxBar;

        [Header("Time")]
        [SerializeField] private Text m_LblTime;

        [SerializeField] private GameObject m_EventInfo;
        [SerializeField] private GameObject m_NewEventMask;

        [Header("Renders")]
        [SerializeField] private RawImage m_FreeEventCrate;
        [SerializeField] private RawImage m_ProgressCrate;

        

        private GameEventData m_Event;
        /// <summary>
        /// Shared by both crate renders. It always holds the most recently created renderer, while
        /// the capsule and container fields keep each kind so it can be replaced.
        /// </summary>
        private Material m_Material, m_RenderMaterial;
        private Game.CardRenderer m_CardRenderer;
        private Game.CardRenderer m_CapsuleRenderer, m_ContainerRenderer;

        void Start()
        {
        }

        public void InitEventView(GameEventData anEvent)
        {
            // The event must be stored before RenderCrate, which reads its gameEventId.
            m_Event = anEvent;

            // The first slot always uses id 0, so it gets the non-special render texture and the
            // lower row.
            RenderCrate(0, m_FreeEventCrate);
            // The second slot uses the reward crate of the player's current campaign sector, so a
            // non-zero reward selects the special texture and the upper row.
            RenderCrate((int)Game.DataManager.Instance.gameDatabase.sectors[Game.PlayerManager.Instance.campaignSector].rewardCrate, renderTexture: m_ProgressCrate, container: true);

            RenderEventInfo();
        }

        public void RefreshEventTime(string remainingTime)
        {
            // show completion
            if (m_Event.eventCompleted)
            {
                // When the event is complete, the time goes into the "next in" message through a
                // format placeholder. Otherwise it is shown as it is in the timer label.
                m_LblNextIn.text = string.Format(Language.Get("NEXT_IN"), remainingTime);
            }
            else
            {
                m_LblTime.text = remainingTime;
            }
        }

        private Game.CardRenderer LoadCrateRender(int id)
        {
            return Resources.Load<Game.CardRenderer>("Entities/Crates/Renders/" + id);
        }

        private Game.CardRenderer LoadCapsuleRender(int id)
        {
            return Resources.Load<Game.CardRenderer>("Entities/Capsules/Renders/" + id);
        }

        private Game.CardRenderer LoadContainerRender(int id)
        {
            return Resources.Load<Game.CardRenderer>("Entities/Containers/Renders/" + id);
        }
        
        private void RenderCrate(int id, RawImage renderTexture, bool container = false)
        {
            // Any non-zero id counts as special (1). The id only picks the texture slot and
            // vertical offset, since the prefab is loaded by event id.
            int canSpecial = 0;
            if (id != 0)
                canSpecial = 1;

            // Each event owns two render textures, normal and special: gameEventId 3 with a
            // non-zero id uses index 3*2+1 = 7.
            RenderTexture crateRender = BattlePreviewManager.instance.GetEventCrateRender(index: (m_Event.gameEventId * 2) + canSpecial);
            renderTexture.texture = crateRender;

            int gameEventOffset;

            // Container and capsule renders are tracked separately, and each replaces only its own
            // previous instance.
            if (container)
            {
                if (m_ContainerRenderer)
                    Destroy(m_ContainerRenderer.gameObject);
                m_CardRenderer = Instantiate<Game.CardRenderer>(LoadContainerRender(id: m_Event.gameEventId));
                m_ContainerRenderer = m_CardRenderer;
                gameEventOffset = m_Event.gameEventId;

            }
            else
            {
                if (m_CapsuleRenderer)
                    Destroy(m_CapsuleRenderer.gameObject);
                m_CardRenderer = Instantiate<Game.CardRenderer>(LoadCapsuleRender(id: m_Event.gameEventId));
                m_CapsuleRenderer = m_CardRenderer;
                gameEventOffset = m_Event.gameEventId;

            }

            // offscreen, and each capsule in a different position in the 3D screen
            m_CardRenderer.transform.position = (Vector3.right * 20 * gameEventOffset) + new Vector3(0f, (canSpecial * 100), 200f);
            // The renderer goes under MenuManager's renders object and draws into the texture
            // picked above.
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(crateRender);
        }

        public void RenderEventInfo()
        {
            // show waiting screen, hide event background
            if (m_Event.eventClose)
            {
                // A closed event hides all its info and shows only the new-event mask.
                m_EventInfo.SetActive(false);
                m_NewEventMask.SetActive(true);
            }
            else // event ready
            {
                m_EventInfo.SetActive(true);
                m_NewEventMask.SetActive(false);

                m_EventName.text = Language.Get("EVENT_NAME_"+ m_Event.gameEventId);
                m_LblBoxes.text = m_Event.GetEventBoxProgress();
                m_ImgBoxBar.fillAmount = m_Event.GetBoxBarProgression();
                
                // Show completion
                if (m_Event.eventCompleted)
                {
                    // Both branches use the same enabled background and hide the disable mask.
                    // They differ only in showing either the completion panel or the timer.
                    m_EventBackground.sprite = BattlePreviewManager.instance.GetEventBackground(eventId: m_Event.gameEventId, eventEnable: true);

                    m_DisableMask.SetActive(false);
                    m_EventCompletion.SetActive(true);

                    m_TimeObj.SetActive(false);
                    m_ProgressObj.SetActive(true);
                    // The name block follows the inspector flag m_ShowEventName in either state.
                    m_NameObj.SetActive(m_ShowEventName);
                }
                else // event in progress
                {
                    m_EventBackground.sprite = BattlePreviewManager.instance.GetEventBackground(eventId: m_Event.gameEventId, eventEnable: true);
                    
                    m_DisableMask.SetActive(false);
                    m_EventCompletion.SetActive(false);

                    m_TimeObj.SetActive(true);
                    m_ProgressObj.SetActive(true);
                    m_NameObj.SetActive(m_ShowEventName);
                }
            }
        }
    }
}
