/*
 * Runs the battlefield: from the game camera and inspector settings it works out the viewport
 * rectangle, the playfield inside it and the lane grid, then spawns both frigates in Start and
 * keeps per-side lists of entities and targets that other components add through Subscribe. Deploy
 * requests from a card, a card definition or a screen point are routed by game mode. In real
 * online play the sender mirrors the position and sends it to the peer by RPC. Each request is
 * snapped to a lane, clamped to a legal depth and spawned at once or after a spawn-clock delay.
 * Every frame, Update resizes the per-lane deploy overlays and moves the area and range previews
 * that follow the dragged card. It also shows taunt messages and fakes CPU replies. UpdateArea
 * runs in Awake so that Start and everything after it reads filled-in field values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Data;
using Interface;

namespace Game
{
    /// <summary>
    /// Per-scene battlefield singleton; other code, including GenerateRenders here, reaches it
    /// through PunSingleton&lt;GameArea&gt;.instance, and the PUN base supplies the photonView used
    /// for the deploy and taunt RPCs.
    /// </summary>
    public class GameArea : PunSingleton<GameArea>
    {

    #region Serialized

        [Header("Cameras")]
        [SerializeField]
        private Camera m_GameCamera;

        [SerializeField]
        private Camera m_UiCamera;

        [Header("Misc")]
        [SerializeField]
        private RectTransform m_HudParent;

        /// <summary>
        /// Only the ratio x / y is used, as the aspect of the viewport, so the viewport width
        /// follows this resolution and not the camera's current aspect.
        /// </summary>
        [SerializeField]
        private Vector2 m_ReferenceResolution;

        /// <summary>
        /// Its x shifts both frigates sideways from the field's horizontal center, and its y
        /// becomes their world height.
        /// </summary>
        [SerializeField]
        private Vector2 m_FrigateOffset = Vector2.zero;

        [Header("Field")]
        [SerializeField]
        private int m_Lanes;

        /// <summary>
        /// Fraction of the viewport height that the playfield covers; the field always keeps the
        /// full viewport width.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float m_FieldAmount;

        /// <summary>
        /// Moves the field center up or down by this fraction of the whole viewport height, not of
        /// the field height.
        /// </summary>
        [SerializeField, Range(-1f, 1f)]
        private float m_FieldOffset = 0f;

        [Header("Field Deploy")]
        [SerializeField, Range(0f, 1f)]
        private float m_DeployThreshold;

        /// <summary>
        /// Margin added past a side's own furthest target and kept short of the nearest enemy when
        /// the deploy limit is worked out.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float m_ExtraDeployThreshold;

        /// <summary>
        /// Added to the no-deploy band, it gives the smallest deploy limit a side can have, even
        /// with no targets of its own.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float m_EmptyDeployThreshold;

        /// <summary>
        /// Depth band at each end of the field, as a fraction of field height, that placements are
        /// pushed out of.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float m_NoDeployThreshold;

        [Header("Render")]
        [SerializeField]
        private DeployRender m_RenderPrefab;

        [SerializeField]
        private RectTransform m_RenderHumanParent;

        [SerializeField]
        private RectTransform m_RenderCpuParent;

        /// <summary>
        /// Fraction of a lane's width used by each lane deploy overlay, leaving a gap between
        /// neighbouring lanes.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float m_RenderWidthAmount;

        /// <summary>
        /// Lifts the lane overlays along world up after they are parented, so they draw above the
        /// field surface.
        /// </summary>
        [SerializeField]
        private float m_RenderDepthOffset = 0f;

        [Header("Area Render")]
        [SerializeField]
        private AreaRender m_AreaRenderPrefab;

        [SerializeField]
        private RectTransform m_AreaRenderHumanParent;

        [SerializeField]
        private RectTransform m_AreaRenderCpuParent;

        [SerializeField, Range(0f, 1f)]
        private float m_AreaRenderWidthAmount;

        [SerializeField]
        private float m_AreaRenderDepthOffset = 0f;

        /// <summary>
        /// The CPU area render is created and can be hidden, but UpdateAreaRender only ever sizes
        /// and moves the human one.
        /// </summary>
        private AreaRender m_HumanAreaRender;
        private AreaRender m_CpuAreaRender;

        [Header("Range Render")]
        [SerializeField]
        private RangeRender m_RangeRenderPrefab;

        [SerializeField]
        private RectTransform m_RangeRenderHumanParent;

        [SerializeField]
        private RectTransform m_RangeRenderCpuParent;

        [SerializeField, Range(0f, 1f)]
        private float m_RangeRenderWidthAmount;

        [SerializeField]
        private float m_RangeRenderDepthOffset = 0f;

        [Header("Taunt Render")]
        [SerializeField]
        private TauntOptionsView m_TauntMenu;
        [SerializeField]
        private TauntMessageView m_PlayerTauntMessage;
        [SerializeField]
        private TauntMessageView m_CpuTauntMessage;

        /// <summary>
        /// Range previews, made in GenerateRangeRenders; like the area previews, only the human one
        /// is positioned.
        /// </summary>
        RangeRender m_HumanRangeRender;
        RangeRender m_CpuRangeRender;

    #endregion Serialized

    #region Vars

        /// <summary>
        /// Derived by UpdateArea and zero until it has run with a camera assigned.
        /// </summary>
        private float m_Aspect;
        private float m_LaneSize;
        private Vector2 m_ViewportCenter;
        private Vector2 m_ViewportSize;
        private Vector2 m_FieldCenter;
        private Vector2 m_FieldSize;

        /// <summary>
        /// Corners of the viewport and field; their y components are used as world z by the
        /// placement and spawning code.
        /// </summary>
        private Vector2 m_ViewportStart;
        private Vector2 m_ViewportEnd;
        private Vector2 m_FieldStart;
        private Vector2 m_FieldEnd;

        /// <summary>
        /// One overlay per lane for each side, index 0 being lane 1.
        /// </summary>
        private List<DeployRender> m_HumanRenders = new List<DeployRender>();
        private List<DeployRender> m_CpuRenders = new List<DeployRender>();

        private Frigate m_HumanFrigate;
        private Frigate m_CpuFrigate;

        /// <summary>
        /// Filled and emptied by Subscribe and Unsubscribe; the range queries scan these lists.
        /// </summary>
        private List<Entity> m_HumanEntities = new List<Entity>();
        private List<Entity> m_CpuEntities = new List<Entity>();

        private List<Target> m_HumanTargets = new List<Target>();
        private List<Target> m_CpuTargets = new List<Target>();

        /// <summary>
        /// Reused buffer that ShowTargets fills with the last card's targets and HideTargets walks
        /// to remove outlines.
        /// </summary>
        private List<Target> m_CardTargets = new List<Target>();

        /// <summary>
        /// Remembered so that Subscribe can refresh outlines with ShowTargets(null) without a card
        /// being passed again.
        /// </summary>
        private Card m_LastCard;

        /// <summary>
        /// How many fake-online replies the CPU may still give; set in SpawnFrigates and zeroed by
        /// the reply to message 5.
        /// </summary>
        private int m_TauntsToAnswer;
        private int m_TauntAnswered;
        /// <summary>
        /// When true, FakeOnlineTaunt shows nothing, so about half the battles have a silent fake
        /// opponent.
        /// </summary>
        private bool m_NoTauntMessages;

    #endregion Vars

    #region Accessors

        public Camera gameCamera { get { return m_GameCamera; } }
        public Camera uiCamera { get { return m_UiCamera; } }
        public RectTransform hudParent { get { return m_HudParent; } }

        public int lanes { get { return m_Lanes; } }
        /// <summary>
        /// Field width divided by lanes; valid only after UpdateArea.
        /// </summary>
        public float laneSize { get { return m_LaneSize; } }
        public float aspect { get { return m_Aspect; } }
        public float fieldAmount { get { return m_FieldAmount; } }
        public float fieldOffset { get { return m_FieldOffset; } }

        /// <summary>
        /// Bottom-left and top-right of the camera view at this object's position; GetDropPoint
        /// uses the viewport, not the field.
        /// </summary>
        public Vector2 viewportStart { get { return m_ViewportStart; } }
        public Vector2 viewportEnd { get { return m_ViewportEnd; } }
        public Vector2 viewportSize { get { return m_ViewportSize; } }
        public Vector2 viewportCenter { get { return m_ViewportCenter; } }

        public Vector2 fieldStart { get { return m_FieldStart; } }
        public Vector2 fieldEnd { get { return m_FieldEnd; } }
        public Vector2 fieldSize { get { return m_FieldSize; } }
        public Vector2 fieldCenter { get { return m_FieldCenter; } }

        /// <summary>
        /// Raw inspector fractions exposed for other code; the combined deploy limit comes from
        /// GetNormalizedDeployDistanceLimit.
        /// </summary>
        public float deployThreshold { get { return m_DeployThreshold; } }
        public float extraDeployThreshold { get { return m_ExtraDeployThreshold; } }
        public float emptyDeployThreshold { get { return m_EmptyDeployThreshold; } }
        public float noDeployThreshold { get { return m_NoDeployThreshold; } }

        public float renderWidthAmount { get { return m_RenderWidthAmount; } }
        public Vector2 frigateOffset { get { return m_FrigateOffset; } }

    #endregion Accessors

    #region Unity

        /// <summary>
        /// The base Awake runs first, then the area is computed so SpawnFrigates and the render
        /// setup in Start read real field bounds rather than zeros.
        /// </summary>
        protected override void Awake ()
        {
            base.Awake();
            UpdateArea();
        }

        /// <summary>
        /// Frigates spawn before the overlays are built; each overlay is sized once here and
        /// hidden, and Update resizes it later while its parent is active.
        /// </summary>
        void Start ()
        {
        	SpawnFrigates();

        	GenerateRenders();
        	GenerateAreaRenders();
        	GenerateRangeRenders();
            GenerateSpawnClock();
        }

        /// <summary>
        /// Loads the clock prefab that DoDeploy instantiates for delayed spawns; if no resource has
        /// this name, Unity returns null.
        /// </summary>
        void GenerateSpawnClock() {
            m_SpawnClock = Resources.Load<SpawnClock>("Spawn Clock");
        }

        /// <summary>
        /// Places the human frigate at the bottom field edge facing world left and the CPU frigate
        /// at the top edge facing world right, both at the field's horizontal center plus the
        /// frigate offset. The human definition comes from the active deck and its level from
        /// playerLvl. The CPU level depends on the mode: the opponent's network property online,
        /// the mission or weekly event offline, and a random level elsewhere.
        /// </summary>
        void SpawnFrigates()
        {
            BattleManager battleManager = BattleManager.instance;
            Database database = GameManager.instance.database;
            PlayerManager _gp = PlayerManager.Instance;

            //Taunt Messages
            m_TauntsToAnswer = Random.Range( 2 , 5);
            m_TauntAnswered = 0;

            // The reply quota set just above is 2, 3 or 4 because integer Random.Range excludes
            // its upper bound; this coin flip then decides whether fake taunt replies show at all
            // in this battle.
            if( Random.value <= 0.5f) {
                m_NoTauntMessages = false;
            }
            else {
                m_NoTauntMessages = true;
            }

        	Data.Player humanPlayer = battleManager.GetPlayer(Data.PlayerType.Human);
            FrigateDefinition humanFrigateDef = database.GetFrigateDefinition( PlayerManager.Instance.GetFrigateFromActiveDeck().frigateId);
        	// Example: field start x -8.9, width 17.8, offset x 0 gives x = 0, the middle of the
        	// field, at depth m_FieldStart.y.
        	Vector3 humanPosition = new Vector3(
                m_FieldStart.x + m_FieldSize.x*.5f + m_FrigateOffset.x, m_FrigateOffset.y, m_FieldStart.y);
        	Quaternion humanRotation = Quaternion.LookRotation(Vector3.left, Vector3.up);

        	Entity humanEntity = Events.SpawnEntity(Data.PlayerType.Human, humanFrigateDef,  _gp.playerLvl , humanPosition, humanRotation);
        	Events.SpawnFrigate(humanEntity, database.GetTurretSetLayout( humanPlayer.frigateData.turretLayoutId));

        	m_HumanFrigate = humanEntity.GetComponent<Frigate>();

        	Data.Player cpuPlayer = battleManager.GetPlayer(Data.PlayerType.Cpu);
            FrigateDefinition cpuFrigateDef = database.GetFrigateDefinition( cpuPlayer.frigateData.frigateId);
        	int cpuLevel;
            int cpuLayoutId = cpuPlayer.frigateData.turretLayoutId;
        	Vector3 cpuPosition = new Vector3(
                m_FieldStart.x + m_FieldSize.x*.5f + m_FrigateOffset.x, m_FrigateOffset.y, m_FieldEnd.y);
        	Quaternion cpuRotation = Quaternion.LookRotation(Vector3.right, Vector3.up);

        	// Only the first entry of Photon's other-player list is read, so this assumes exactly
        	// one remote opponent.
        	if( PlayerManager.Instance.onlineBattle)
        		// cached custom property of the first other player
        		cpuLevel = (int) PhotonNetwork.otherPlayers[0].customProperties["flv"];
        	else{
        		// Tutorial battles 1 to 3 replace the CPU turret layout with fixed layout ids and
        		// use level 0; later tutorial battles keep the layout from the player data.
        		switch( PlayerManager.Instance.gameMode){
        			case GameMode.OfflineCampaign:
                        if ( PlayerManager.Instance.inTutorial){
                            switch( PlayerManager.Instance.tutorialBattle){
                            case 1:
                            case 2:
                                cpuLayoutId = 25;
                                break;
                            case 3:
                                cpuLayoutId = 26;
                                break;
                            }
                            cpuLevel = 0;
                        }
        				else
        					cpuLevel = PlayerManager.Instance.activeActMission.enemyFrigateLvl;
        				break;
        			case GameMode.WeeklyEvent:
        				cpuLevel = PlayerManager.Instance.weeklyEvent.ActiveWeeklyEventBattle().frigateLvl;
        				break;
        			default: // versus & training
        				// Integer Random.Range excludes the upper bound, so the CPU level is
        				// playerLvl or playerLvl + 1.
        				cpuLevel = Random.Range( PlayerManager.Instance.playerLvl , PlayerManager.Instance.playerLvl + 2);

        				break;
        		}
        	}
            Entity cpuEntity = Events.SpawnEntity(Data.PlayerType.Cpu, cpuFrigateDef, cpuLevel, cpuPosition, cpuRotation);
        	Events.SpawnFrigate(cpuEntity, database.GetTurretSetLayout( cpuLayoutId));
        	m_CpuFrigate = cpuEntity.GetComponent<Frigate>();
        }

    #endregion Unity

    #region Area

        /// <summary>
        /// Recomputes the derived area whenever inspector values change in the editor, so the
        /// accessors match the new settings.
        /// </summary>
        void OnValidate ()
        {
            UpdateArea();
        }

        /// <summary>
        /// Example: orthographic size 5 and reference 1920x1080 give aspect 1.778, viewport 17.78 x
        /// 10. Field amount 0.8 makes the field 17.78 x 8, and offset 0.1 moves its center 1 unit
        /// up, so the field spans y -3 to 5. With 3 lanes each lane is 5.93 wide.
        /// </summary>
        void UpdateArea ()
        {
            // Without a camera every derived value stays as it was, which is all zeros on a fresh
            // component.
            if (!m_GameCamera) return;

            m_Aspect = m_ReferenceResolution.x / m_ReferenceResolution.y;

            Vector2 origin2D = new Vector2(transform.position.x, transform.position.y);

            var viewportSize = Vector2.zero;
            viewportSize.y = 2f * m_GameCamera.orthographicSize;
            // Width comes from the reference aspect, so the layout is fixed whatever the real
            // screen shape.
            viewportSize.x = viewportSize.y * aspect;

            Vector2 viewportCenter = origin2D;

            m_ViewportCenter = viewportCenter;
            m_ViewportSize = viewportSize;

            var fieldSize = viewportSize;
            fieldSize.y *= m_FieldAmount;

            var fieldCenter = origin2D;
            // Only the center moves; the field height stays fieldAmount times the viewport height.
            fieldCenter += Vector2.up * (m_FieldOffset * viewportSize.y);

            m_FieldCenter = fieldCenter;
            m_FieldSize = fieldSize;

            float _vsx = m_ViewportCenter.x - m_ViewportSize.x * .5f;
            float _vsy = m_ViewportCenter.y - m_ViewportSize.y * .5f;
            m_ViewportStart = new Vector2(_vsx, _vsy);

            float _vex = m_ViewportCenter.x + m_ViewportSize.x * .5f;
            float _vey = m_ViewportCenter.y + m_ViewportSize.y * .5f;
            m_ViewportEnd = new Vector2(_vex, _vey);

            float _fsx = m_FieldCenter.x - m_FieldSize.x * .5f;
            float _fsy = m_FieldCenter.y - m_FieldSize.y * .5f;
            m_FieldStart = new Vector2(_fsx, _fsy);

            float _fex = m_FieldCenter.x + m_FieldSize.x * .5f;
            float _fey = m_FieldCenter.y + m_FieldSize.y * .5f;
            m_FieldEnd = new Vector2(_fex, _fey);

            m_LaneSize = m_FieldSize.x / m_Lanes;
        }

    #endregion Area

    #region Field

        /// <summary>
        /// Returns the middle of the viewport's bottom edge for the human and its top edge for the
        /// CPU, at height 0, with the viewport's y used as world z.
        /// </summary>
        public Vector3 GetDropPoint (PlayerType player)
        {
            if (player == PlayerType.Human) {
                return new Vector3(
                    m_ViewportCenter.x,
                    0f,
                    m_ViewportCenter.y - (m_ViewportSize.y * .5f));
            } else {
                return new Vector3(
                    m_ViewportCenter.x,
                    0f,
                    m_ViewportCenter.y + (m_ViewportSize.y * .5f));
            }
        }

        /// <summary>
        /// Convenience overloads fill in bottom origin, no constraint and whole lanes.
        /// </summary>
        public Vector3 GetPositionInField (Vector3 position)
        {
            return GetPositionInField(position, FieldOrigin.Bottom, FieldConstraint.None, false);
        }

        public Vector3 GetPositionInField (Vector3 position, bool allowHalves)
        {
            return GetPositionInField(position, FieldOrigin.Bottom, FieldConstraint.None, allowHalves);
        }

        public Vector3 GetPositionInField (Vector3 position, FieldOrigin origin, FieldConstraint constraint)
        {
            return GetPositionInField(position, origin, constraint, false);
        }

        public Vector3 GetPositionInField (Vector3 position, FieldConstraint constraint)
        {
            return GetPositionInField(position, FieldOrigin.Bottom, constraint, false);
        }

        /// <summary>
        /// The x snaps to the center of the lane from GetLane, so (lane - .5) lane widths from the
        /// field start; with start 0, lane width 2 and lane 2, x becomes 3. The z is clamped to a
        /// band whose fractions b and e are measured from the origin edge. Deploy, Extra and Empty
        /// lower e and No raises b. Example: field y 0 to 10, Top origin, No at 0.1 gives start 9
        /// and end 0, so z ends up in 0..9.
        /// </summary>
        public Vector3 GetPositionInField (Vector3 position, FieldOrigin origin, FieldConstraint constraints, bool allowHalves)
        {
            float lane = GetLane(position, allowHalves);
            position.x = m_FieldStart.x + ((lane-.5f) * m_LaneSize);

            // Both ends start at the origin edge; the flag fractions move them into the field
            // below.
            float start = m_FieldStart.y;
            float end = m_FieldStart.y;
            if (origin == FieldOrigin.Top){
                start = end = m_FieldEnd.y;
            }

            float b = 0f;
            float e = 1f;

            if ((constraints & FieldConstraint.Deploy) == FieldConstraint.Deploy) {
                e = Mathf.Min(e, m_DeployThreshold);
            }
            if ((constraints & FieldConstraint.Extra) == FieldConstraint.Extra) {
                e = Mathf.Min(e, m_ExtraDeployThreshold);
            }
            if ((constraints & FieldConstraint.Empty) == FieldConstraint.Empty) {
                e = Mathf.Min(e, m_EmptyDeployThreshold);
            }

            if ((constraints & FieldConstraint.No) == FieldConstraint.No) {
                b = Mathf.Max(b, m_NoDeployThreshold);
            }

            // Direction is negative for Top, so the bounds grow downward in z; that is why the Top
            // branch swaps the clamp arguments.
            float direction = GetFieldDirection(origin);
            start += direction * m_FieldSize.y * b;
            end += direction * m_FieldSize.y * e;

            if (origin == FieldOrigin.Bottom){
                position.z = Mathf.Clamp(position.z, start, end);
            } else {
                position.z = Mathf.Clamp(position.z, end, start);
            }

            return position;
        }

        /// <summary>
        /// Fraction of the field height from the origin edge: with field y 0 to 10, z = 4 gives 0.4
        /// from Bottom and 0.6 from Top. The result is clamped to 0..1.
        /// </summary>
        public float GetNormalizedDistanceInField (Vector3 position, FieldOrigin origin)
        {
            return GetNormalizedDistanceInField(position, origin, FieldConstraint.None);
        }

        public float GetNormalizedDistanceInField (Vector3 position, FieldConstraint constraint)
        {
            return GetNormalizedDistanceInField(position, FieldOrigin.Bottom, constraint);
        }

        /// <summary>
        /// The return value depends only on start, so the No flag moves the zero point in by the
        /// no-deploy band, and the division is still by the full field height.
        /// </summary>
        public float GetNormalizedDistanceInField (Vector3 position, FieldOrigin origin, FieldConstraint constraints)
        {
            float start = m_FieldStart.y;
            float end = m_FieldEnd.y;
            if (origin == FieldOrigin.Top){
                start = m_FieldEnd.y;
                end = m_FieldStart.y;
            }

            float direction = GetFieldDirection(origin);

            float b = 1f;
            float e = 0f;

            if ((constraints & FieldConstraint.Deploy) == FieldConstraint.Deploy) {
                b = Mathf.Min(b, m_DeployThreshold);
            }
            if ((constraints & FieldConstraint.Extra) == FieldConstraint.Extra) {
                b = Mathf.Min(b, m_ExtraDeployThreshold);
            }
            if ((constraints & FieldConstraint.Empty) == FieldConstraint.Empty) {
                b = Mathf.Min(b, m_EmptyDeployThreshold);
            }

            if ((constraints & FieldConstraint.No) == FieldConstraint.No) {
                e = Mathf.Max(e, m_NoDeployThreshold);
            }

            start += direction * e * m_FieldSize.y;
            end += direction * b * m_FieldSize.y;

            return Mathf.Clamp01(direction * (position.z - start) / m_FieldSize.y);
        }

        public float GetLane (Vector3 position)
        {
            return GetLane(position, false);
        }

        /// <summary>
        /// Lanes are numbered from 1. For whole lanes, x is measured from the field start and
        /// divided by lane width, rounded up and clamped to 1..lanes; with lane width 2, an offset
        /// of 3 gives lane 2 and anything left of the field gives 1. With halves the width is split
        /// into 2*lanes+1 slices. With 3 lanes and width 14 each slice is 2, so an offset of 5
        /// gives ceil(2.5)*0.5 = 1.5, which GetPositionInField turns into the line between lanes 1
        /// and 2.
        /// </summary>
        public float GetLane (Vector3 position, bool allowHalves)
        {
            float fw = (m_FieldEnd.x - m_FieldStart.x);
            float xp = (position.x - m_FieldStart.x);

            if (allowHalves) {
                float hw = fw / (m_Lanes*2f+1f);
                return Mathf.Clamp(Mathf.CeilToInt(xp / hw) * .5f, .5f, m_Lanes + .5f);
            } else {
                return Mathf.Clamp(Mathf.CeilToInt(xp / m_LaneSize), 1f, m_Lanes);
            }
        }

    #endregion Field

    #region HUD

        /// <summary>
        /// Hides the whole HUD by deactivating its parent object; nothing here reactivates it.
        /// </summary>
        public void HideHUD ()
        {
            m_HudParent.gameObject.SetActive(false);
        }

    #endregion HUD

    #region Origin

        /// <summary>
        /// Bottom moves toward larger world z and Top toward smaller, matching the human at the
        /// field start and the CPU at the field end.
        /// </summary>
        public float GetFieldDirection (FieldOrigin origin)
        {
            return (origin == FieldOrigin.Bottom) ? 1f : -1f;
        }

        public float GetFieldDirection (PlayerType player)
        {
            return GetFieldDirection(GetFieldOrigin(player));
        }

    #endregion Origin

    #region Lanes

        /// <summary>
        /// Lane center on x, with fractional lanes allowed, at the origin edge on z and height 0.
        /// </summary>
        public Vector3 GetWorldLaneStart (float lane, FieldOrigin origin)
        {
            Vector3 right = Vector3.right * (m_FieldStart.x + m_LaneSize * (lane - .5f));
            Vector3 forward = Vector3.forward * ((origin == FieldOrigin.Bottom) ? m_FieldStart.y : m_FieldEnd.y);

            return (right + forward);
        }

        public Vector3 GetWorldLaneStart (float lane, PlayerType player)
        {
            return GetWorldLaneStart(lane, GetFieldOrigin(player));
        }

        public Vector3 GetWorldLaneStart (float lane)
        {
            return GetWorldLaneStart(lane, FieldOrigin.Bottom);
        }

    #endregion Lanes

    #region Utility

        /// <summary>
        /// Projects the screen point onto the horizontal plane through this object. Plane.Raycast
        /// fails when the ray is parallel to the plane or points away from it, and then
        /// Vector3.zero is returned.
        /// </summary>
        public Vector3 ScreenToWorldPosition (Vector2 sp)
        {
            Ray ray = m_GameCamera.ScreenPointToRay(sp);
            Plane plane = new Plane(Vector3.up, transform.position);
            float distance;
            if (plane.Raycast(ray, out distance)) {
                return ray.GetPoint(distance);
            }return Vector3.zero;
        }

        /// <summary>
        /// Mirrors a position into the remote peer's view, where the local player appears on top.
        /// The x reflects about the field center: with field x -5..5, x = 2 becomes -2. The z
        /// reflects with the field offset removed once. Example: this object at y 0, viewport
        /// height 10 and offset 0.1 give a field spanning -3 to 5, so z' = 5 + (-3) - z - 1 = 1 -
        /// z.
        /// </summary>
        public Vector3 GetNetworkedPosition (Vector3 worldPosition)
        {
            worldPosition.x = fieldEnd.x + fieldStart.x - worldPosition.x;
            worldPosition.z = fieldEnd.y + fieldStart.y - worldPosition.z - (m_FieldOffset * m_ViewportSize.y);

            return worldPosition;
        }

    #endregion Utility

    #region Entities

        public PlayerType GetOpponent (PlayerType type)
        {
            return (type == PlayerType.Human) ? PlayerType.Cpu : PlayerType.Human;
        }

        /// <summary>
        /// Each peer puts its own player at the bottom, and positions crossing the network are
        /// mirrored by GetNetworkedPosition to match.
        /// </summary>
        public FieldOrigin GetFieldOrigin (PlayerType type)
        {
            return (type == PlayerType.Human) ? FieldOrigin.Bottom : FieldOrigin.Top;
        }

        public Frigate GetFrigate (PlayerType type)
        {
            return (type == PlayerType.Human) ? m_HumanFrigate : m_CpuFrigate;
        }

        public List<Entity> GetEntities (PlayerType type)
        {
            return (type == PlayerType.Human) ? m_HumanEntities : m_CpuEntities;
        }

        public List<Target> GetTargets (PlayerType type)
        {
            return (type == PlayerType.Human) ? m_HumanTargets : m_CpuTargets;
        }

        /// <summary>
        /// Among a side's targets, picks the one farthest from the given origin edge. Targets whose
        /// entity lane is 0 or less are skipped, and a positive lane keeps only that lane. The
        /// running best starts at -1, so any qualifying target wins first. On ties the earlier
        /// entry stays. Returns null when nothing qualifies.
        /// </summary>
        Target GetFurthestTarget (PlayerType type, FieldOrigin origin, float lane)
        {
            List<Target> from = GetTargets(type);
            if (from.Count == 0) return null;

            Target furthest = null;
            float distance = -1f;
            for (int a=0; a<from.Count; ++a) {
                if (from[a].entity.lane <= 0f) continue;
                if (lane > 0f && from[a].entity.lane != lane) continue;
                float _d = GetNormalizedDistanceInField(from[a].transform.position, origin);
                if (_d > distance) {
                    distance = _d;
                    furthest = from[a];
                }
            }

            return furthest;
        }

        Target GetFurthestTarget (PlayerType type, FieldOrigin origin)
        {
            return GetFurthestTarget(type, origin, 0f);
        }

        Target GetFurthestTarget (PlayerType type)
        {
            return GetFurthestTarget(type, GetFieldOrigin(type), 0f);
        }

        /// <summary>
        /// The sign of lane selects the filter: positive keeps only that lane, negative skips that
        /// lane, zero keeps every lane. The start value 2 is above any clamped distance, so the
        /// first qualifying target is always taken before comparisons begin.
        /// </summary>
        public Target GetNearestTarget (PlayerType type, FieldOrigin origin, float lane)
        {
            List<Target> from = GetTargets(type);
            if (from.Count == 0) return null;

            Target nearest = null;
            float distance = 2f;
            for (int a=0; a<from.Count; ++a) {
                if (from[a].entity.lane <= 0f) continue;
                if (lane > 0f && from[a].entity.lane != Mathf.Abs(lane)) continue;
                if (lane < 0f && from[a].entity.lane == Mathf.Abs(lane)) continue;
                float _d = GetNormalizedDistanceInField(from[a].transform.position, origin);
                if (_d < distance) {
                    distance = _d;
                    nearest = from[a];
                }
            }

            return nearest;
        }

        Target GetNearestTarget (PlayerType type, FieldOrigin origin)
        {
            return GetNearestTarget(type, origin, 0f);
        }

        Target GetNearestTarget (PlayerType type)
        {
            return GetNearestTarget(type, GetFieldOrigin(type), 0f);
        }

        /// <summary>
        /// Deepest normalized point a side may deploy in a lane. Example with no 0.1, empty 0.2,
        /// extra 0.1 and deploy 0.6: an own furthest target at 0.35 gives 0.45, kept within
        /// 0.3..0.6. A nearest enemy in that lane at 0.5, measured from the same edge, gives
        /// max(0.4, 0.3) = 0.4, so the result is 0.4. With no own target the result is 0.3 whatever
        /// the enemies are. Own targets count from every lane.
        /// </summary>
        public float GetNormalizedDeployDistanceLimit (PlayerType type, float lane)
        {
            Target a = GetFurthestTarget(type);
            FieldOrigin origin = GetFieldOrigin(type);
            Target b = GetNearestTarget(GetOpponent(type), origin, lane);

            if (!a) return m_EmptyDeployThreshold + m_NoDeployThreshold;
            float limit = GetNormalizedDistanceInField(a.transform.position, origin);
            limit += m_ExtraDeployThreshold;

            limit = Mathf.Max(limit, m_EmptyDeployThreshold + m_NoDeployThreshold);
            limit = Mathf.Min(limit, m_DeployThreshold);

            if (!b) return limit;
            float limitB = GetNormalizedDistanceInField(b.transform.position, origin);
            limitB = Mathf.Max(limitB - m_ExtraDeployThreshold, m_EmptyDeployThreshold + m_NoDeployThreshold);
            limitB = Mathf.Min(limit, limitB);

            return limitB;
        }

        /// <summary>
        /// Snaps x to the whole-lane center at the origin edge and clamps z between the no-deploy
        /// band and the limit above. For the Top origin the world offsets are negative, so the
        /// clamp bounds are swapped.
        /// </summary>
        Vector3 GetDeployPositionInField (Vector3 position, PlayerType type)
        {
            float lane = GetLane(position);
            FieldOrigin origin = GetFieldOrigin(type);

            float max = GetNormalizedDeployDistanceLimit(type, lane);
            float min = m_NoDeployThreshold;

            Vector3 start = GetWorldLaneStart(lane, origin);
            Vector3 wDirection = Vector3.forward * GetFieldDirection(origin) * m_FieldSize.y;
            Vector3 minPosition = wDirection * min;
            Vector3 maxPosition = wDirection * max;

            position.x = start.x;
            if (origin == FieldOrigin.Bottom) {
                position.z = Mathf.Clamp(position.z, start.z+minPosition.z, start.z+maxPosition.z);
            } else {
                position.z = Mathf.Clamp(position.z, start.z+maxPosition.z, start.z+minPosition.z);
            }

            return position;
        }

    #endregion Entities

    #region Subscribing

        /// <summary>
        /// Refreshes the outlines for the last shown card so a newly added entity can be
        /// highlighted; nothing happens when no card is remembered.
        /// </summary>
        public void Subscribe (PlayerType type, Entity entity)
        {
            GetEntities(type).Add(entity);

            ShowTargets(null);
        }

        public void Unsubscribe (PlayerType type, Entity entity)
        {
            GetEntities(type).Remove(entity);
        }

        public void Subscribe (PlayerType type, Target target)
        {
            GetTargets(type).Add(target);
        }

        public void Unsubscribe (PlayerType type, Target target)
        {
            GetTargets(type).Remove(target);
        }

    #endregion Subscribing

    #region Deploying

        /// <summary>
        /// The remaining time buffedTime - currentTime is read before card.Deploy() runs and
        /// becomes the spawn delay. The method returns false without logging when the card refuses
        /// to deploy. Analytics get 0 for the human and 1 for the CPU.
        /// </summary>
        public bool Deploy (Card card, PlayerType type, Vector3 worldPosition)
        {
            float delay = card.buffedTime - card.currentTime;

            if (!card.Deploy()) return false;

        	CardDefinition def = GameManager.instance.GetCardDefinition(card.id);
        	int playeri = (type == Data.PlayerType.Human) ? 0 : 1;

        	Metrics.AnalyticsHelper.instance.LogDeploy( playeri, card.id, BattleManager.firstDeploy);

            return Deploy(def, card.level, type, worldPosition, delay);
        }

        /// <summary>
        /// Runs on the peer receiving a deploy. The position was already mirrored by the sender,
        /// and the unit spawns as the local CPU. info.timestamp minus PhotonNetwork.time is minus
        /// the time since sending, so a delay of 1.0 sent 0.2 s ago becomes 0.8, and a result of
        /// zero or less spawns at once.
        /// </summary>
        [PunRPC]
        bool DoDeployRPC (int id, int level, Vector3 worldPosition, float delay, PhotonMessageInfo info)
        {
            double offset = info.timestamp - PhotonNetwork.time;

            return DoDeploy(id, level, PlayerType.Cpu, worldPosition, delay + (float) offset);
        }

        /// <summary>
        /// Builds and spawns a unit from a card id. The early-deploy value is the definition's
        /// predeploy plus the upgrade attribute and is added to the delay. Example: delay 0.5 and
        /// predeploy -1 total -0.5, which spawns immediately. Otherwise a clock is shown and the
        /// spawn waits in a coroutine. Returns true on both paths.
        /// </summary>
        bool DoDeploy (int id, int level, PlayerType player, Vector3 worldPosition, float delay)
        {
            CardDefinition definition = GameManager.instance.database.GetCardDefinition(id);

            // Check Attributes for cards
            var attributes = GameManager.instance.database.GetUpgradesAttributesFromACard(definition.id);

            // Early Deploy Attribute
            float preDeploy = definition.GetProperty("predeploy").floatValue;
            preDeploy += attributes.GetAttribute("predeploy");

            int type = definition.GetProperty("type").intValue;
            Vector3 position = Vector3.zero;

            // Critters are clamped out of the no-deploy band measured from each side in turn, so
            // they may land anywhere between the two bands. Other types go through the lane deploy
            // limit of their owner.
            if (type == 3) {
                //Critters
                position = GetPositionInField(worldPosition, GetFieldOrigin(player), FieldConstraint.No);
                position = GetPositionInField(position, GetFieldOrigin(GetOpponent(player)), FieldConstraint.No);
            }
            else {
                // Entities
                position = GetDeployPositionInField(worldPosition, player);
            }
            
            // The rotation is identity whatever the side.
            SpawnInfo spawnInfo = new SpawnInfo(){
                player = player,
                type = type,
                definition = definition,
                level = level,
                position = position,
                rotation = Quaternion.identity
            };

            float clockDelay = delay + preDeploy;
            if ( clockDelay <= 0f) {
                spawnInfo.Spawn();
            } else {
                SpawnClock clock = Instantiate<SpawnClock>( m_SpawnClock);
                clock.Init( spawnInfo.position, clockDelay, spawnInfo.player, spawnInfo.type, m_SpawnClockParent);
                StartCoroutine(AfterDelay(clockDelay, spawnInfo));
            }
            return true;
        }

        /// <summary>
        /// Routes a deploy by mode. In the offline campaign, tutorial battles first report the
        /// lane. Online campaign and versus need a connection: fake online checks reachability, and
        /// real online sends the mirrored position to the other peers and then deploys locally with
        /// the unmirrored one. Any other game type in those modes is refused, and other modes
        /// deploy locally.
        /// </summary>
        public bool Deploy (CardDefinition def, int level, PlayerType player, Vector3 worldPosition, float delay = 0f)
        {
            switch( PlayerManager.Instance.gameMode) {
                case Data.GameMode.OfflineCampaign:
                    if(  PlayerManager.Instance.inTutorial){
                        float _dlane = GetLane(worldPosition);
                        GameManager.instance.IncrementTutorialDeploy( _dlane);
                    }
                    return DoDeploy(def.id, level, player, worldPosition, delay);

                case Data.GameMode.OnlineCampaign:
                case Data.GameMode.Versus:
                    switch( PlayerManager.Instance.playingGameType) {
                        case GameType.FakeOnLine:
                            if( Application.internetReachability == NetworkReachability.NotReachable) {
                                GameManager.instance.ShowNoInternetMessage();
                                return false;
                            }
                            return DoDeploy(def.id, level, player, worldPosition, delay);
                            
                        case Data.GameType.OnLine:
                        {
                            Vector3 netPos = GetNetworkedPosition(worldPosition);

                            if( PhotonNetwork.VerifyCanUseNetwork()) {
                                // The RPC goes out before the local deploy, and the local DoDeploy
                                // result decides the return value.
                                photonView.RPC("DoDeployRPC", PhotonTargets.Others, def.id, level, netPos, delay);
                                return DoDeploy(def.id, level, player, worldPosition, delay);
                            }
                            else {
                                GameManager.instance.ShowNoInternetMessage();
                                return false;
                            }
                        }
                        default:
                            GameManager.instance.ShowNoInternetMessage();
                            return false;
                    }
            }

            return DoDeploy(def.id, level, player, worldPosition, delay);
        }

        /// <summary>
        /// Waits in scaled time, so pausing time scale also holds back delayed spawns.
        /// </summary>
        IEnumerator AfterDelay (float delay, SpawnInfo si)
        {
            yield return new WaitForSeconds(delay);
            si.Spawn();
        }

        /// <summary>
        /// Screen input entry; if the projection misses the plane the zero vector is used and is
        /// then clamped by DoDeploy like any other point.
        /// </summary>
        public bool Deploy (Card card, PlayerType type, Vector2 screenPosition)
        {
            Vector3 translated = ScreenToWorldPosition(screenPosition);

            return Deploy(card, type, translated);
        }

    #endregion Deploying

    #region Targeting

        /// <summary>
        /// Clears and refills the caller's list from the CPU target list and returns its count.
        /// Frigate cards (type 2) add the CPU frigate's target, critters keep only targets in a
        /// lane, and other types keep every target. An empty CPU list gives 0 for every type.
        /// </summary>
        public int GetCardEntitiesTarget (List<Target> result, Card card)
        {
            result.Clear();

            List<Target> _tg_list = GetTargets(PlayerType.Cpu);
            int type = card.definition.GetProperty("type").intValue;
            for (int a = 0, count = _tg_list.Count; a < count; ++a) {
                Target _target = _tg_list[a];

                if (type == 2) { // Frigates
                    result.Add(GetFrigate(PlayerType.Cpu).target);
                } else if (type == 3) { // Critters
                    if (_target.entity.lane > 0f) result.Add(_target);
                } else { // Vanguards & Artilleries
                    result.Add(_target);
                }
            }

            return result.Count;
        }

        /// <summary>
        /// Compares world z only, so lanes are ignored: with z 5 and range 2, targets at z 3 to 7
        /// are included. A range of zero or less includes every target of the side.
        /// </summary>
        public int GetTargetsInRange (PlayerType type, Vector3 position, float range, List<Target> result)
        {
            result.Clear();

            List<Target> from = GetTargets(type);
            int fromCount = from.Count;
            float z = position.z;
            for (int a=0; a<fromCount; ++a) {
                Target _t = from[a];
                float _z = _t.transform.position.z;
                if (range <= 0f || Mathf.Abs(z - _z) <= range) {
                    result.Add(_t);
                }
            }

            return result.Count;
        }

        /// <summary>
        /// Same z-only test across both sides, human entities first, then CPU.
        /// </summary>
        public int GetEntitiesInRange (Vector3 position, float range, List<Entity> result)
        {
            result.Clear();

            List<Entity> human = GetEntities(PlayerType.Human);
            List<Entity> cpu = GetEntities(PlayerType.Cpu);

            float z = position.z;

            for (int a=0; a<human.Count; ++a) {
                Entity _p0 = human[a];
                float _z = _p0.transform.position.z;
                if (range <= 0f || Mathf.Abs(z - _z) <= range) {
                    result.Add(_p0);
                }
            }

            for (int a=0; a<cpu.Count; ++a) {
                Entity _p0 = cpu[a];
                float _z = _p0.transform.position.z;
                if (range <= 0f || Mathf.Abs(z - _z) <= range) {
                    result.Add(_p0);
                }
            }

            return result.Count;
        }

        public int GetEntitiesInRange (PlayerType type, Vector3 position, float range, List<Entity> result)
        {
            result.Clear();

            List<Entity> from = GetEntities(type);
            int fromCount = from.Count;
            float z = position.z;
            for (int a=0; a<fromCount; ++a) {
                Entity _t = from[a];
                float _z = _t.transform.position.z;
                if (range <= 0f || Mathf.Abs(z - _z) <= range) {
                    result.Add(_t);
                }
            }

            return result.Count;
        }

    #endregion Targeting

        void GenerateRenders ()
        {
            GenerateRenders(PlayerType.Human);
            GenerateRenders(PlayerType.Cpu);
        }

        /// <summary>
        /// Creates one overlay per lane from the prefab, sizes them and starts them hidden;
        /// UpdateRenders relies on the list holding at least lanes entries.
        /// </summary>
        void GenerateRenders (PlayerType player)
        {
            List<DeployRender> renders = GetRenders(player);

            int _l = Core.PunSingleton<GameArea>.instance.lanes;
            for (int a = 0; a < _l; ++a) {
                var render = Instantiate(m_RenderPrefab);
                renders.Add(render);
            }

            UpdateRenders(player);
            HideRenders(player);
        }

        void UpdateRenders (PlayerType player)
        {
            List<DeployRender> renders = GetRenders(player);

            int _l = Core.PunSingleton<GameArea>.instance.lanes;
            for (int a = 0; a < _l; ++a) {
                // List index a holds lane a+1.
                UpdateRender(renders[a].transform as RectTransform, player, a+1);
            }
        }

        /// <summary>
        /// Places one lane overlay at that lane's start, pushed past the no-deploy band, lying flat
        /// with its up axis along the side's field direction. SetParent with false keeps the local
        /// values just assigned instead of the world pose before the depth offset is added. The
        /// height is (limit - no band) field heights: with field height 10, no 0.1 and limit 0.45
        /// that is 3.5 units. A selected critter card instead spans the field minus both bands.
        /// Sizes are divided by lossy scale to turn world units into rect units.
        /// </summary>
        void UpdateRender (RectTransform rect, PlayerType player, int lane)
        {
            Vector3 worldPosition = GetWorldLaneStart(lane, player);

            FieldOrigin origin = GetFieldOrigin(player);
            worldPosition = GetPositionInField(
                worldPosition, origin, FieldConstraint.No);

            rect.position = worldPosition;

            Vector3 forward = Vector3.forward * GetFieldDirection(player);
            rect.rotation = Quaternion.LookRotation(Vector3.down, forward);

            rect.SetParent(GetRenderParent(player), false);
            rect.position += Vector3.up * m_RenderDepthOffset;

            Vector3 lossy = rect.lossyScale;

            float zNormalized = 0f;

            CardView selectedCard = CardViewManager.instance.selectedCard;
            if (selectedCard != null) {
                var selectedCardInfo = selectedCard.cardDefinition.GetProperty("type");
                if (selectedCardInfo != null && selectedCardInfo.intValue == 3) {
                    zNormalized = 1 - (m_NoDeployThreshold * 2);
                } else {
                    zNormalized = GetNormalizedDeployDistanceLimit( player, lane) - m_NoDeployThreshold;
                }
            } else {
                zNormalized = GetNormalizedDeployDistanceLimit(player, lane) - m_NoDeployThreshold;
            }

            float zSize = (zNormalized) * m_FieldSize.y;
            Vector2 width = Vector2.right * m_RenderWidthAmount * m_LaneSize / lossy.x;
            Vector2 height = Vector2.up * zSize / lossy.y;
            rect.sizeDelta = width + height;
        }

        /// <summary>
        /// Refreshes each overlay's own look for the side, then shows it.
        /// </summary>
        public void ShowRenders (PlayerType player)
        {
            List<DeployRender> renders = GetRenders(player);
            foreach (DeployRender render in renders) {
                render.UpdateRender(player);
                render.gameObject.SetActive(true);
            }
        }

        public void HideRenders (PlayerType player)
        {
            List<DeployRender> renders = GetRenders(player);
            foreach (DeployRender render in renders) {
                render.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A null card reuses the last one, and with no last card nothing changes. Outlines are
        /// added on top of any already shown.
        /// </summary>
        public void ShowTargets (Card card)
        {
            if (card == null) {
                if (m_LastCard == null) return;
            } else {
                m_LastCard = card;
            }

            int _c = GetCardEntitiesTarget(m_CardTargets, m_LastCard);
            for (int _i = 0; _i < _c; ++_i) {

                m_CardTargets[_i].entity.model.ShowOutline();

            }

        }

        /// <summary>
        /// Removes outlines from whatever the buffer held after the last fill and forgets the card,
        /// so later Subscribe calls stop re-showing outlines.
        /// </summary>
        public void HideTargets ()
        {
            for (int a = 0; a < m_CardTargets.Count; ++a) {
                m_CardTargets[a].entity.model.HideOutline();
            }

            m_LastCard = null;
        }

        /// <summary>
        /// Checks the overlays' parent object rather than the overlays, so Update keeps resizing
        /// lane overlays whenever the parent is active in the hierarchy.
        /// </summary>
        public bool RenderIsActive (PlayerType player)
        {
            RectTransform parent = GetRenderParent(player);
            if (parent != null) {
                return parent.gameObject.activeInHierarchy;
            }

            return false;
        }

        List<DeployRender> GetRenders (PlayerType player)
        {
            return (player == PlayerType.Human) ? m_HumanRenders : m_CpuRenders;
        }

        RectTransform GetRenderParent (PlayerType player)
        {
            return (player == PlayerType.Human) ? m_RenderHumanParent : m_RenderCpuParent;
        }

        void GenerateAreaRenders ()
        {
            GenerateAreaRender(PlayerType.Human);
            GenerateAreaRender(PlayerType.Cpu);
        }

        /// <summary>
        /// Created with no selected card, so the UpdateAreaRender call here returns early and only
        /// the hide takes effect.
        /// </summary>
        void GenerateAreaRender (PlayerType player)
        {
            AreaRender areaRender = Instantiate(m_AreaRenderPrefab);
            if (player == PlayerType.Human) {
                m_HumanAreaRender = areaRender;
            } else {
                m_CpuAreaRender = areaRender;
            }

            UpdateAreaRender(player);
            HideAreaRender(player);
        }

        /// <summary>
        /// Moves and sizes the human area preview under the dragged card. The anchor is the card's
        /// rect center shifted by (pivot - 0.5) of its world size plus the tap offset, which is the
        /// point under the finger. It is kept out of both no-deploy bands, and non-critters are
        /// further held to the human deploy zone. The height comes from area_range plus upgrades,
        /// and zero or less means the whole playable depth.
        /// </summary>
        void UpdateAreaRender (PlayerType player)
        {
            if (player == PlayerType.Cpu) return;

            var selectedCard = CardViewManager.instance.selectedCard;
            if (!selectedCard) return;

            Database database = GameManager.instance.database;
            var attributes = database.GetUpgradesAttributesFromACard(selectedCard.cardDefinition.id);

            var areaInfo = selectedCard.cardDefinition.GetProperty("area_range");
            if (areaInfo == null) return;
            float height = areaInfo.floatValue;
            height += attributes.GetAttribute("area_range");
            if (height <= 0) height = m_FieldSize.y * (1 - (m_NoDeployThreshold * 2));

            bool vanguard = selectedCard.cardDefinition.GetProperty("type").intValue != 3;

            RectTransform rect = m_HumanAreaRender.transform as RectTransform;

            FieldOrigin origin = GetFieldOrigin(player);
            FieldOrigin opponent = GetFieldOrigin(GetOpponent(player));

            RectTransform cardRect = selectedCard.transform as RectTransform;

            Vector3 grabPivot = selectedCard.drag.grabPivot;
            Vector3 tapOffset = selectedCard.drag.worldTapOffset;

            Vector2 cardSizeDelta = cardRect.sizeDelta;
            Vector3 cardLossy = cardRect.lossyScale;

            Vector3 worldPosition = cardRect.position;
            Vector3 widthOffset = Vector3.right * cardSizeDelta.x * cardLossy.x * (grabPivot.x - .5f);
            Vector3 heightOffset = Vector3.forward * cardSizeDelta.y * cardLossy.y * (grabPivot.y - .5f);

            worldPosition += widthOffset + heightOffset + tapOffset;

            float lane = GetLane(worldPosition);

            Vector3 forward = Vector3.forward * GetFieldDirection(player);

            worldPosition = GetPositionInField(worldPosition, origin, FieldConstraint.No);
            worldPosition = GetPositionInField(worldPosition, opponent, FieldConstraint.No);

            if (vanguard) {
                worldPosition = GetDeployPositionInField(worldPosition, PlayerType.Human);
            }

            // Lower and upper z of the playable band between the two no-deploy bands.
            float ohps = m_FieldStart.y + m_FieldSize.y * m_NoDeployThreshold;
            float ohpe = m_FieldEnd.y - m_FieldSize.y * m_NoDeployThreshold;

            float halfHeight = height / 2;

            float red = 0f;

            // Only when the base area_range is positive, the half of the preview that would cross
            // a band edge shrinks, and red grows from 0 toward 1 as more is cut. Example: ohps 1,
            // height 4 and z 2 give halfHeight 1 and red 0.5; the render height becomes 3, so z is
            // clamped to at least 2.5, and the height below shrinks to 4 * (1 - 0.25) = 3.
            if (areaInfo.floatValue > 0f) {
                if (worldPosition.z - ohps < height / 2) {
                    halfHeight = worldPosition.z - ohps;
                    red = (1 - (worldPosition.z - ohps) / (height / 2));
                }

                if (ohpe - worldPosition.z < height / 2) {
                    halfHeight = ohpe - worldPosition.z;
                    red = (1 - (ohpe - worldPosition.z) / (height / 2));
                }
            }

            float renderHeight = halfHeight + height / 2;
            float hp = renderHeight / 2;

            worldPosition.z = Mathf.Clamp(worldPosition.z, ohps + hp, ohpe - hp);

            // Lane span comes from area_lane_range: 1 when missing, every lane when 0, and
            // otherwise its magnitude. s1 and s2 count how much of the span falls off the left and
            // right field edges. Example with 5 lanes, span 3 and lane 1: s1 = 2 and s2 = 0, so
            // the preview shifts half a lane right.
            var laneInfo = selectedCard.cardDefinition.GetProperty("area_lane_range");
            int range = (laneInfo != null ? laneInfo.intValue : 1);
            int range1 = (range == 0 ? m_Lanes : Mathf.Abs(range));

            int s1 = (int) Mathf.Clamp(range1 - lane, 0, range1);
            int s2 = (int) Mathf.Clamp(range1 - (m_Lanes + 1 - lane), 0, range1);

            // A span covering every lane centers the preview on the field instead of on the lane.
            if (range1 >= m_Lanes) {
                worldPosition.x = m_FieldStart.x + m_LaneSize * (float) m_Lanes * 0.5f;
            } else if (s1 - s2 > 0) {
                worldPosition += Vector3.right * m_LaneSize * 0.5f;
            } else if (s1 - s2 < 0) {
                worldPosition -= Vector3.right * m_LaneSize * 0.5f;
            }

            rect.position = worldPosition;
            rect.rotation = Quaternion.LookRotation(Vector3.down, forward);

            rect.SetParent(GetAreaRenderParent(player), false);
            rect.position += Vector3.up * m_AreaRenderDepthOffset;

            Vector3 wLossy = rect.lossyScale;

            float zSize = height;

            Vector2 width = Vector2.right * m_LaneSize / wLossy.x;
            Vector2 heightV = Vector2.up * zSize / wLossy.y;

            heightV -= heightV * red * 0.5f;

            // Width in lane units is 1 + span - s1 - s2 minus the gap (1 - width amount); in the
            // lane 1 example above that is 2 lanes minus the gap.
            if (range1 >= m_Lanes) {
                width += width * (float) (m_Lanes - 1) - (1 - m_AreaRenderWidthAmount) * width;
            } else if (range1 > 1) {
                width += width * (float) (range1 - s1 - s2) - (1 - m_AreaRenderWidthAmount) * width;
            } else {
                width *= m_AreaRenderWidthAmount;
            }

            rect.sizeDelta = width + heightV;
        }

        /// <summary>
        /// Shows the human preview only while a selected card is over the game area and has an
        /// area_range property; the CPU side is always hidden.
        /// </summary>
        void UpdateAreaRenderVisibility (PlayerType player)
        {
            bool isActive = AreaRenderIsActive(player);
            if (!isActive) {
                HideAreaRender(player);
                return;
            }

            var selectedCard = CardViewManager.instance.selectedCard;
            bool isAdept = selectedCard.inGameArea;
            var areaInfo = selectedCard.cardDefinition.GetProperty("area_range");

            bool hasArea = (areaInfo != null);
            if (isAdept && hasArea) {
                ShowAreaRender(player);
            } else {
                HideAreaRender(player);
            }
        }

        /// <summary>
        /// Returns at once when already visible, so the area_target look is applied only when the
        /// preview first appears; a missing property is passed as -1. Later moves come from Update.
        /// </summary>
        public void ShowAreaRender (PlayerType player)
        {
            AreaRender areaRender;
            if (player == PlayerType.Human) {
                areaRender = m_HumanAreaRender;
            } else {
                areaRender = m_CpuAreaRender;
            }

            if (areaRender.gameObject.activeInHierarchy) return;

            UpdateAreaRender(player);
            var selectedCard = CardViewManager.instance.selectedCard;
            var areaTargetInfo = selectedCard.cardDefinition.GetProperty("area_target");
            areaRender.UpdateRender(areaTargetInfo == null ? -1 : areaTargetInfo.intValue);

            areaRender.gameObject.SetActive(true);
        }

        public void HideAreaRender (PlayerType player)
        {
            AreaRender areaRender;
            if (player == PlayerType.Human) {
                areaRender = m_HumanAreaRender;
            } else {
                areaRender = m_CpuAreaRender;
            }
            
            areaRender.gameObject.SetActive(false);
        }

        /// <summary>
        /// Relies on Unity's object-to-bool conversion: true while any card is selected, and always
        /// false for the CPU.
        /// </summary>
        public bool AreaRenderIsActive (PlayerType player)
        {
            if (player == PlayerType.Cpu) return false;
            return CardViewManager.instance.selectedCard;
        }

        RectTransform GetAreaRenderParent (PlayerType player)
        {
            return (player == PlayerType.Human) ? m_AreaRenderHumanParent : m_AreaRenderCpuParent;
        }

        void GenerateRangeRenders ()
        {
            GenerateRangeRender(PlayerType.Human);
            GenerateRangeRender(PlayerType.Cpu);
        }

        void GenerateRangeRender (PlayerType player)
        {
            // Same setup as GenerateAreaRender: created hidden and positioned later, only for the
            // human side.
            RangeRender areaRender = Instantiate(m_RangeRenderPrefab);
            if (player == PlayerType.Human) {
                m_HumanRangeRender = areaRender;
            } else {
                m_CpuRangeRender = areaRender;
            }

            UpdateRangeRender(player);
            HideRangeRender(player);
        }

        /// <summary>
        /// Like UpdateAreaRender but for the range property and lane_range, with no shrinking at
        /// the band edges: the center is only clamped into the playable band. The lane, span and
        /// edge cuts are also handed to the render for its per-lane drawing.
        /// </summary>
        void UpdateRangeRender (PlayerType player)
        {
            if (player == PlayerType.Cpu) return;

            var selectedCard = CardViewManager.instance.selectedCard;
            if (!selectedCard) return;

            Database database = GameManager.instance.database;
            var attributes = database.GetUpgradesAttributesFromACard(selectedCard.cardDefinition.id);

            var rangeInfo = selectedCard.cardDefinition.GetProperty("range");
            if (rangeInfo == null) return;
            bool vanguard = selectedCard.cardDefinition.GetProperty("type").intValue != 3;
            float height = rangeInfo.floatValue;
            height += attributes.GetAttribute("range");
            if (height <= 0) height = m_FieldSize.y * (1 - (m_NoDeployThreshold * 2));

            RectTransform rect = m_HumanRangeRender.transform as RectTransform;

            FieldOrigin origin = GetFieldOrigin(player);
            FieldOrigin opponent = GetFieldOrigin(GetOpponent(player));

            RectTransform cardRect = selectedCard.transform as RectTransform;

            Vector3 grabPivot = selectedCard.drag.grabPivot;
            Vector3 tapOffset = selectedCard.drag.worldTapOffset;

            Vector2 cardSizeDelta = cardRect.sizeDelta;
            Vector3 cardLossy = cardRect.lossyScale;

            Vector3 worldPosition = cardRect.position;
            Vector3 widthOffset = Vector3.right * cardSizeDelta.x * cardLossy.x * (grabPivot.x - .5f);
            Vector3 heightOffset = Vector3.forward * cardSizeDelta.y * cardLossy.y * (grabPivot.y - .5f);

            worldPosition += widthOffset + heightOffset + tapOffset;

            Vector3 forward = Vector3.forward * GetFieldDirection(player);

            worldPosition = GetPositionInField(worldPosition, origin, FieldConstraint.No);
            worldPosition = GetPositionInField(worldPosition, opponent, FieldConstraint.No);

            if (vanguard) {
                worldPosition = GetDeployPositionInField(worldPosition, PlayerType.Human);
            }

            float ohps = m_FieldStart.y + m_FieldSize.y * m_NoDeployThreshold;
            float ohpe = m_FieldEnd.y - m_FieldSize.y * m_NoDeployThreshold;

            worldPosition.z = Mathf.Clamp(worldPosition.z, ohps, ohpe);

            var laneInfo = selectedCard.cardDefinition.GetProperty("lane_range");
            int range = (laneInfo != null ? laneInfo.intValue : 1);
            float lane = GetLane(worldPosition);
            int range1 = (range == 0 ? m_Lanes : Mathf.Abs(range));

            int s1 = (int) Mathf.Clamp(range1 - lane, 0, range1);
            int s2 = (int) Mathf.Clamp(range1 - (m_Lanes + 1 - lane), 0, range1);

            if (range1 >= m_Lanes) {
                worldPosition.x = m_FieldStart.x + m_LaneSize * (float) m_Lanes * 0.5f;
            } else if (s1 - s2 > 0) {
                worldPosition += Vector3.right * m_LaneSize * 0.5f;
            } else if (s1 - s2 < 0) {
                worldPosition -= Vector3.right * m_LaneSize * 0.5f;
            }

            rect.position = worldPosition;
            rect.rotation = Quaternion.LookRotation(Vector3.down, forward);

            rect.SetParent(GetAreaRenderParent(player), false);
            rect.position += Vector3.up * m_AreaRenderDepthOffset;

            Vector3 wLossy = rect.lossyScale;

            float zSize = height;

            Vector2 width = Vector2.right * m_LaneSize / wLossy.x;
            Vector2 heightV = Vector2.up * zSize / wLossy.y;

            if (range1 >= m_Lanes) {
                width += width * (float) (m_Lanes - 1) - (1 - m_AreaRenderWidthAmount) * width;
            } else if (range1 > 1) {
                width += width * (float) (range1 - s1 - s2) - (1 - m_AreaRenderWidthAmount) * width;
            } else {
                width *= m_AreaRenderWidthAmount;
            }

            rect.sizeDelta = width + heightV;

            m_HumanRangeRender.UpdateRenderLane( lane, range1, s1, s2);
        }

        /// <summary>
        /// The same rule as the area preview, keyed on the range property.
        /// </summary>
        void UpdateRangeRenderVisibility (PlayerType player)
        {
            bool isActive = RangeRenderIsActive(player);
            if (!isActive) {
                HideRangeRender(player);
                return;
            }

            var selectedCard = CardViewManager.instance.selectedCard;
            bool isAdept = selectedCard.inGameArea;
            var rangeInfo = selectedCard.cardDefinition.GetProperty("range");

            bool hasRange = (rangeInfo != null);
            if (isAdept && hasRange) {
                ShowRangeRender(player);
            } else {
                HideRangeRender(player);
            }
        }

        /// <summary>
        /// Has no already-visible check, so while the preview should show, Update calls this every
        /// frame and the card definition is re-applied each time.
        /// </summary>
        public void ShowRangeRender (PlayerType player)
        {
            RangeRender rangeRender;
            if (player == PlayerType.Human) {
                rangeRender = m_HumanRangeRender;
            } else {
                rangeRender = m_CpuRangeRender;
            }

            var selectedCard = CardViewManager.instance.selectedCard;
            rangeRender.UpdateRender(selectedCard.cardDefinition);
            rangeRender.gameObject.SetActive(true);
        }

        public void HideRangeRender (PlayerType player)
        {
            RangeRender rangeRender;
            if (player == PlayerType.Human) {
                rangeRender = m_HumanRangeRender;
            } else {
                rangeRender = m_CpuRangeRender;
            }

            rangeRender.gameObject.SetActive(false);
        }

        public bool RangeRenderIsActive (PlayerType player)
        {
            if (player == PlayerType.Cpu) return false;
            return CardViewManager.instance.selectedCard;
        }

        RectTransform GetRangeRenderParent (PlayerType player)
        {
            return (player == PlayerType.Human) ? m_RangeRenderHumanParent : m_RangeRenderCpuParent;
        }

        /// TAUNT MESSAGES ///

        public void OfflineModeTaunt(int tauntMessageId) {
            
            // Offline taunts use the ENEMY_TAUNT_ key set, appear after 6 seconds and stay for
            // 2.25.
            m_CpuTauntMessage.Show( Language.Get("ENEMY_TAUNT_" + tauntMessageId), 6f, 2.25f , GameManager.instance.cpuPortrait.sprite);
        }

        /// <summary>
        /// Shows a CPU reply only when the device reports some reachability and this battle was not
        /// chosen as silent.
        /// </summary>
        public void FakeOnlineTaunt(int messageId, float delay, float duration) {

            if ( Application.internetReachability != NetworkReachability.NotReachable && !m_NoTauntMessages) {
                m_CpuTauntMessage.Show( Language.Get("TAUNT_MESSAGE_" + messageId), delay, duration , GameManager.instance.cpuPortrait.sprite);
            }
        }
        /// <summary>
        /// Toggles the taunt menu based on its current visibility.
        /// </summary>
        public void ChatButtonClicked() {

            if( m_TauntMenu.TauntMenuVisible()) {
                m_TauntMenu.Hide();
            }
            else {
                m_TauntMenu.Show();
            }
        }
		
        /// <summary>
        /// Chooses the fake opponent's reply id. For message 1: 80% reply 1, 10% reply 4 and 10%
        /// reply 6. Message 5 always gets 4 and sets the quota to 0, ending further replies.
        /// Message 4 and all others get 4 or 6 with equal odds.
        /// </summary>
        int DetermineAnswerToTauntMessage( int messageId) {
            float _probResult = UnityEngine.Random.value;
            switch ( messageId) {
            case 1:
                if ( _probResult <= 0.8f)
                    return 1;
                if ( _probResult > 0.8f && _probResult <=0.9f )
                    return 4;
                return 6;
            case 4:
                if ( _probResult <= 0.5f)
                    return 4;
                return 6;
            case 5:
                m_TauntsToAnswer = 0;
                return 4;
            default:
                if ( _probResult <= 0.5f)
                    return 4;
                return 6;
            }
        }
		

        /// <summary>
        /// Works only in online campaign and versus. In fake-online mode the player's message
        /// shows, and while the quota lasts a reply is rolled. The first reply has an 85% chance,
        /// or 25% if the CPU already greeted. Later chances are 0.5 / (answered + 1), so 25% for
        /// the second and about 16.7% for the third. A reply arrives after 1.75 to 2.25 s. In real
        /// online mode the message shows locally and its id goes to the peer.
        /// </summary>
        public void SendTauntMessage(int messageId) {

            m_TauntMenu.Hide();

            switch( PlayerManager.Instance.gameMode) {
                case Data.GameMode.OnlineCampaign:
                case Data.GameMode.Versus:
                    switch( PlayerManager.Instance.playingGameType) {

                    case Data.GameType.FakeOnLine:

                        if( Application.internetReachability == NetworkReachability.NotReachable) {
                            GameManager.instance.ShowNoInternetMessage();
                        }
                        else {
                            m_PlayerTauntMessage.Show( Language.Get("TAUNT_MESSAGE_" + messageId), 0.25f, 1.5f , GameManager.instance.humanPortrait.sprite);
                            float _prob;
                            if( m_TauntAnswered < m_TauntsToAnswer) {

                                if( !GameManager.instance.cpuGreeting) {
                                    if( m_TauntAnswered == 0) {
                                        _prob = 0.85f;
                                    }
                                    else {
                                        _prob =  0.5f / ( ( m_TauntAnswered+1) * 1.0f);
                                    }
                                }
                                else {
                                    if( m_TauntAnswered == 0) {
                                        _prob = 0.25f;
                                    }
                                    else {
                                        _prob =  0.5f / ( ( m_TauntAnswered+1) * 1.0f);
                                    }
                                }
                                Debug.Log( "PROB : " +_prob);
                                if (UnityEngine.Random.value < _prob)
                                {
                                    int _answer = DetermineAnswerToTauntMessage( messageId);
                                    float _delay = UnityEngine.Random.Range(1.75f, 2.25f);
                                    FakeOnlineTaunt(_answer, _delay, 1.25f);
                                    m_TauntAnswered ++;
                                }
                            }
                        }
                        break;
                    case Data.GameType.OnLine:
                        if( PhotonNetwork.VerifyCanUseNetwork()) {
                            m_PlayerTauntMessage.Show( Language.Get("TAUNT_MESSAGE_" + messageId), 0.25f, 1.5f , GameManager.instance.humanPortrait.sprite);
                            Debug.Log( "messageID : " + messageId);
                            photonView.RPC( "DoTauntMessageRPC", PhotonTargets.Others, messageId);
                        }
                        else {
                            GameManager.instance.ShowNoInternetMessage();
                        }

                        break;
                    default:
                        break;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Shows a message on the CPU or human side with the fixed 0.25 s delay and 1.5 s duration.
        /// </summary>
        public void ShowTauntMessage (int messageId, PlayerType aPlayer) {

            switch( aPlayer) {
            case PlayerType.Cpu:
                    m_CpuTauntMessage.Show( Language.Get("TAUNT_MESSAGE_" + messageId), 0.25f, 1.5f , GameManager.instance.cpuPortrait.sprite);
                    break;
            case PlayerType.Human:
                    m_PlayerTauntMessage.Show( Language.Get("TAUNT_MESSAGE_" + messageId), 0.25f, 1.5f , GameManager.instance.humanPortrait.sprite);
                    break;
            }

        }

        /// <summary>
        /// Receives the peer's taunt; the remote sender appears on the local CPU side, since each
        /// peer is the human on its own screen.
        /// </summary>
        [PunRPC]
        void DoTauntMessageRPC (int id, PhotonMessageInfo info)
        {
            ShowTauntMessage(id, PlayerType.Cpu);
        }

    #region Loops

        /// <summary>
        /// Each frame: lane overlays resize while their parent is active, then previews are placed
        /// before their visibility is decided, so a preview that appears this frame is already in
        /// place. The CPU preview branches never run because both activity checks return false for
        /// the CPU.
        /// </summary>
        void Update ()
        {
            if (RenderIsActive(PlayerType.Human)) {
                UpdateRenders(PlayerType.Human);
            }

            if (RenderIsActive(PlayerType.Cpu)) {
                UpdateRenders(PlayerType.Cpu);
            }

            if (AreaRenderIsActive(PlayerType.Human)) {
                UpdateAreaRender(PlayerType.Human);
            }

            if (AreaRenderIsActive(PlayerType.Cpu)) {
                UpdateAreaRender(PlayerType.Cpu);
            }

            UpdateAreaRenderVisibility(PlayerType.Cpu);
            UpdateAreaRenderVisibility(PlayerType.Human);

            if (RangeRenderIsActive(PlayerType.Human)) {
                UpdateRangeRender(PlayerType.Human);
            }

            if (RangeRenderIsActive(PlayerType.Cpu)) {
                UpdateRangeRender(PlayerType.Cpu);
            }

            UpdateRangeRenderVisibility(PlayerType.Cpu);
            UpdateRangeRenderVisibility(PlayerType.Human);
        }

    #endregion Loops

    #region SpawnClock
        /// <summary>
        /// Prefab loaded in Start and cloned for each delayed deploy.
        /// </summary>
        private SpawnClock m_SpawnClock;

        /// <summary>
        /// Parent transform passed to each spawn clock's Init.
        /// </summary>
        [Header( "Spawn Clock")]
        [SerializeField]
        private Transform m_SpawnClockParent;

    #endregion SpawnClock
    }

}
