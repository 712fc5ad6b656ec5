/*
 * Runs a timed area effect around its entity. After a delay it begins, applies again at a fixed
 * rate, and ends after a number of applications or after a lifetime. Each stage raises begin,
 * apply and end events for the entities found in range. Settings come from the spawn definition
 * plus per-level upgrades, and Update drives the timers while m_Active separates the waiting phase
 * from the running phase. Each query through GetEntitiesInArea sorts three kept lists into
 * entered, staying and exited sets, trims them by lane, exclusions and an optional
 * AreaModifierFilter, and passes them to subclasses through the OnModifier hooks.
 */
using UnityEngine;
using System.Linq;
using Data;

/// <summary>
/// Drives the extension core of area modifier owners.
/// Send modifier events between monobehaviours based on filters
/// and configuration.
/// </summary>
namespace Game
{
  public class AreaModifier : MonoBehaviour, IDataBind, ISpawn, IDespawn, IDie, IFxProvider
  {
    /// <summary>
    /// When set, the modifier ends after area_times applications instead of after area_lifetime
    /// seconds; this also decides which of those two properties is exported and read.
    /// </summary>
    [SerializeField]
    protected bool m_UseFiniteTimes;

    [Tooltip("Kill this entity after the modifier has spend its lifetime")]
    [SerializeField]
    protected bool m_Kill;

    /// <summary>
    /// When clear, the owning entity is removed from every query result.
    /// </summary>
    [SerializeField]
    protected bool m_ApplyOnSelf;

    [SerializeField]
    protected bool m_BindFx;

    [SerializeField]
    protected AreaModifierFilter m_Filter;
    
    [Header("FX")]
#pragma warning disable 414
    [SerializeField]
    private GameObject m_FxSpawn;

    [SerializeField]
    private GameObject m_FxBegin;

    [SerializeField]
    private GameObject m_FxEnd;

    [SerializeField]
    private GameObject m_FxApply;

    [SerializeField]
    private GameObject m_FxInstance;
    
    /// <summary>
    /// When clear, the spawn FX is raised two units above the position it was spawned at.
    /// </summary>
    [SerializeField]
    private bool m_AvoidHackDeep;
    
    [Header("Sounds")]
    [SerializeField]
    private string m_SoundSpawn;
    [SerializeField]
    private string m_SoundBegin;
    [SerializeField]
    private string m_SoundEnd;
    [SerializeField]
    private string m_SoundApply;
#pragma warning restore 414

    /// <summary>
    /// Spawn FX is kept so it can be destroyed once the modifier begins.
    /// </summary>
    private Transform m_FxSpawnInstance;

    protected Entity m_Entity;
    protected int m_LaneRange;
    protected float m_Delay;
    protected float m_Rate;
    protected float m_Range;
    protected float m_Lifetime;
    protected int m_Times;

    /// <summary>
    /// Selects the query scope in GetEntitiesInArea: 0 queries the owner's player, 1 its opponent,
    /// and any other value queries all entities.
    /// </summary>
    protected int m_Target;

    /// <summary>
    /// Accumulators advanced by Update; SendModifierEnd resets all of them to zero.
    /// </summary>
    private float m_DelayTime;
    private float m_RateTime;
    private float m_LifetimeTime;
    /// <summary>
    /// Applications since the modifier began, compared with m_Times.
    /// </summary>
    private int m_CurrentTimes;

    protected float[] m_FilterValues;

    private bool m_Active;

    /// <summary>
    /// Entities present on both the previous and the current query ("stay"); apply and end events
    /// go only to this list.
    /// </summary>
    private System.Collections.Generic.List<Entity> m_Entities = new System.Collections.Generic.List<Entity>();
    /// <summary>
    /// Entities found for the first time on the latest query ("enter").
    /// </summary>
    private System.Collections.Generic.List<Entity> m_EntitiesIn = new System.Collections.Generic.List<Entity>();
    /// <summary>
    /// Entities present before but gone on the latest query ("exit").
    /// </summary>
    private System.Collections.Generic.List<Entity> m_EntitiesOut = new System.Collections.Generic.List<Entity>();

    /// <summary>
    /// Entities removed from every later query result, added through Exclude.
    /// </summary>
    private System.Collections.Generic.List<Entity> m_Excludes = new System.Collections.Generic.List<Entity>();

    System.Collections.Generic.IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
    {
      var results = new System.Collections.Generic.List<PropertyDefinition>();
      
      results.Add(new PropertyDefinition("area_lane_range", PropertyValueType.Int));
      results.Add(new PropertyDefinition("area_delay", PropertyValueType.Float));
      results.Add(new PropertyDefinition("area_range", PropertyValueType.Float));
      results.Add(new PropertyDefinition("area_rate", PropertyValueType.Float));
      results.Add(new PropertyDefinition("area_target", PropertyValueType.Int));
      
      // Only one of the two end conditions is exported, matching what OnSpawn reads.
      if (m_UseFiniteTimes)
      {
        results.Add(new PropertyDefinition("area_times", PropertyValueType.Int));
      }
      else
      {
        results.Add(new PropertyDefinition("area_lifetime", PropertyValueType.Float));
      }

      results.AddRange( ExportAdditionalProperties() );

      return results;
    }

    public int laneRange
    {
      get { return m_LaneRange; }
    }

    public int times
    {
      get { return m_Times; }
    }

    public float lifetime
    {
      get { return m_Lifetime; }
    }

    public float delay
    {
      get { return m_Delay; }
    }

    public float range
    {
      get { return m_Range; }
      set { m_Range = value; }
    }

    public float rate
    {
      get { return m_Rate; }
    }

    public bool kill
    {
      get { return m_Kill; }
    }

    public Entity entity
    {
      get { return m_Entity; }
    }

    public GameObject fxInstance
    {
      get { return m_FxInstance; }
    }

    public bool bindFx
    {
      get { return m_BindFx; }
    }

    public float GetComputedLifetime()
    {
      // A counted modifier lasts m_Times rate intervals; for example 5 times at 0.4 seconds gives
      // 2.0.
      if (m_UseFiniteTimes)
      {
        return m_Times * m_Rate;
      }

      return m_Lifetime;
    }

    public void Exclude(Entity entity)
    {
      m_Excludes.Add(entity);
    }

    protected virtual System.Collections.Generic.IEnumerable<PropertyDefinition> ExportAdditionalProperties()
    {
      yield break;
    }

    void ISpawn.OnSpawn(SpawnEventData data)
    {
      m_Entity = data.entity;

      var definition = data.definition;
      var database = GameManager.instance.database;
      // Upgrade attributes are per-level increments added on top of the definition's base values.
      var upgrade = database.GetUpgradeAttributes(m_Entity);

      m_LaneRange = definition.GetProperty("area_lane_range").intValue;
      m_Delay = definition.GetProperty("area_delay").floatValue;
      m_Range = definition.GetProperty("area_range").floatValue;
      m_Rate = definition.GetProperty("area_rate").floatValue;
      m_Target = definition.GetProperty("area_target").intValue;

      // For example, a base area_range of 3 with an upgrade of 0.5 at level 2 gives 4; area_times
      // and area_lane_range get no upgrade.
      m_Delay += upgrade.GetAttribute("area_delay") * m_Entity.level;
      m_Range += upgrade.GetAttribute("area_range") * m_Entity.level;
      m_Rate += upgrade.GetAttribute("area_rate") * m_Entity.level;

      if (m_UseFiniteTimes)
      {
        m_Times = definition.GetProperty("area_times").intValue;
      }
      else
      {
        m_Lifetime = definition.GetProperty("area_lifetime").floatValue;
        m_Lifetime += upgrade.GetAttribute("area_lifetime") * entity.level;
      }

      // Spawn FX appears at once, while the begin FX waits for the delay.
      m_FxSpawnInstance = InstantiateFX(m_FxSpawn, m_SoundSpawn);
      if (m_FxSpawnInstance && !m_AvoidHackDeep)
      {
        m_FxSpawnInstance.position += Vector3.up * 2f;
      }

      // Subclasses read their own properties here, after the base values are set.
      OnAfterSpawn(data);
    }

    void IDie.OnDead()
    {
      // Death and despawn both call SendModifierEnd, which does nothing unless the modifier has
      // begun.
      SendModifierEnd();
    }

    void IDespawn.OnDespawn(DespawnEventData data)
    {
      SendModifierEnd();
    }

    protected virtual void OnAfterSpawn(SpawnEventData data)
    {
    }

    private Transform InstantiateFX(GameObject fx, string sound = null)
    {
      // The sound plays even when no FX prefab is given.
      if (!string.IsNullOrEmpty(sound))
        AudioController.Play(sound);
      
      if (!fx)
      {
        return null;
      }

      var instance = Instantiate(fx.transform);

      var follow = instance.GetComponent<Interface.Follow>();
      // FX with a Follow component live under the HUD and track this object through the UI camera;
      // other FX keep their prefab position as an offset from this object.
      if (follow)
      {
        instance.SetParent(GameArea.instance.hudParent, false);

        follow.target = transform;
        follow.followCamera = GameArea.instance.uiCamera;
      }
      else
      {
        instance.position += transform.position;
      }

      Events.SpawnFx(instance.gameObject, m_Entity, m_Entity);
      return instance;
    }

    private void Update()
    {
      // Timers stop advancing once the game is over, so a running modifier stays frozen.
      if (GameManager.instance.IsGameOver())
      {
        return;
      }

      if (m_UseFiniteTimes)
      {
        UpdateTimesBased();
      }
      else
      {
        UpdateLifetimeBased();
      }
    }

    private void UpdateTimesBased()
    {
      if (!m_Active)
      {
        // Waiting phase: nothing is queried until m_DelayTime reaches m_Delay.
        m_DelayTime += Time.deltaTime;

        if (m_DelayTime >= m_Delay)
        {
          // Begin fills the entered list; the apply that follows queries again and moves those
          // entities to the staying list, so they receive the first apply.
          SendModifierBegin();
          SendModifierApply();
        }
        else
        {
          return;
        }
      }

      if (!m_Active)
      {
        return;
      }

      // A rate of zero or less gives only the first application; SendModifierApply resets
      // m_RateTime.
      if (m_Rate > 0.0f)
      {
        m_RateTime += Time.deltaTime;

        if (m_RateTime >= m_Rate)
        {
          SendModifierApply();
        }
      }

      // The first apply counts, so with delay 0.5, rate 1 and times 3, applications happen at 0.5,
      // 1.5 and 2.5 seconds and the modifier ends in that last frame; times of 0 never end by
      // count.
      if (m_Times > 0 && m_CurrentTimes >= m_Times)
      {
        SendModifierEnd();
        return;
      }
    }

    private void UpdateLifetimeBased()
    {
      if (!m_Active)
      {
        m_DelayTime += Time.deltaTime;

        if (m_DelayTime >= m_Delay)
        {
          SendModifierBegin();
          SendModifierApply();
        }
        else
        {
          return;
        }
      }

      if (!m_Active)
      {
        return;
      }

      if (m_Rate > 0.0f)
      {
        m_RateTime += Time.deltaTime;

        if (m_RateTime >= m_Rate)
        {
          m_RateTime = 0.0f;
          SendModifierApply();
        }
      }

      // Lifetime is measured from the begin, not from spawn, and a lifetime of zero or less never
      // ends by time.
      if (m_Lifetime > 0.0f)
      {
        m_LifetimeTime += Time.deltaTime;

        if (m_LifetimeTime >= m_Lifetime)
        {
          m_LifetimeTime = 0.0f;
          SendModifierEnd();
          return;
        }
      }
    }

    private void SendModifierBegin()
    {
      // Guard against beginning twice.
      if (m_Active)
      {
        return;
      }

      m_Active = true;

      // The lists are refreshed before events are raised, so begin events reach everything
      // currently in range.
      GetEntitiesInArea();

      if (m_FxSpawnInstance)
      {
        Destroy(m_FxSpawnInstance.gameObject);
      }

      InstantiateFX(m_FxBegin, m_SoundBegin);
      // Entered and staying entities both get the begin event.
      foreach (var entity in m_EntitiesIn.Concat(m_Entities))
      {
        Events.ModifierBegin(this, entity);
      }

      OnModifierBegin(m_EntitiesIn, m_Entities, m_EntitiesOut);
    }

    private void SendModifierEnd()
    {
      // Ending before the delay has passed, or a second time, does nothing.
      if (!m_Active)
      {
        return;
      }

      m_Active = false;

      // Timers are reset so that re-enabling the component starts again with the delay.
      m_LifetimeTime = 0.0f;
      m_CurrentTimes = 0;
      m_RateTime = 0.0f;
      m_DelayTime = 0f;

      InstantiateFX(m_FxEnd, m_SoundEnd);

      // Unity defers Destroy until the end of the frame, so the end events below still go out
      // after a kill.
      if (m_Kill)
      {
        Events.Kill(m_Entity);
        Destroy(gameObject);
      }
      else
      {
        // do not disable if kill, because deactivation can be meddle with smooth vfx ends.
        enabled = false;
      }

      // End events go only to entities still in range at this final query.
      GetEntitiesInArea();
      foreach (var entity in m_Entities)
      {
        Events.ModifierEnd(this, entity);
      }

      OnModifierEnd(m_EntitiesIn, m_Entities, m_EntitiesOut);
    }

    private void SendModifierApply()
    {
      if (!m_Active)
      {
        return;
      }

      m_RateTime = 0.0f;

      // UpdateTimesBased reads this counter to stop after m_Times applications.
      m_CurrentTimes++;

      InstantiateFX(m_FxApply, m_SoundApply);

      GetEntitiesInArea();
      // Only staying entities receive apply; entities that have just entered get it on the next
      // apply if they are still in range.
      foreach (var entity in m_Entities)
      {
        Events.ModifierApply(this, entity);
      }

      OnModifierApply(m_EntitiesIn, m_Entities, m_EntitiesOut);
    }

    protected virtual void OnModifierBegin(System.Collections.Generic.List<Entity> enter, System.Collections.Generic.List<Entity> stay, System.Collections.Generic.List<Entity> exit)
    {
    }

    protected virtual void OnModifierEnd(System.Collections.Generic.List<Entity> enter, System.Collections.Generic.List<Entity> stay, System.Collections.Generic.List<Entity> exit)
    {
    }

    protected virtual void OnModifierApply(System.Collections.Generic.List<Entity> enter, System.Collections.Generic.List<Entity> stay, System.Collections.Generic.List<Entity> exit)
    {
    }

    protected void GetEntitiesInArea()
    {
      GetEntitiesInArea(m_EntitiesIn, m_Entities, m_EntitiesOut);
    }

    /// <summary>
    /// Sorts the lists into sets: exited becomes the previous staying list, staying gains the
    /// previous entered list, and entered is refilled from a new query; the loops below then move
    /// entities between them. For example, with entered {A}, staying {B} and a new query of {B, C},
    /// the result is entered {C}, staying {B}, exited {A}.
    /// </summary>
    protected void GetEntitiesInArea(System.Collections.Generic.List<Entity> enterResult, System.Collections.Generic.List<Entity> stayResult, System.Collections.Generic.List<Entity> exitResult)
    {
      exitResult.Clear();
      exitResult.AddRange(stayResult);
      stayResult.AddRange(enterResult);
      enterResult.Clear();

      if (m_Target == 0)
      {
        // Half of m_Range is passed as the query distance, so an area_range of 4 searches 2 units
        // from this object.
        GameArea.instance.GetEntitiesInRange(m_Entity.player, transform.position, m_Range * 0.5f, enterResult);
      }
      else if (m_Target == 1)
      {
        var oponent = GameArea.instance.GetOpponent(m_Entity.player);
        GameArea.instance.GetEntitiesInRange(oponent, transform.position, m_Range * 0.5f, enterResult);
      }
      else
      {
        GameArea.instance.GetEntitiesInRange(transform.position, m_Range * 0.5f, enterResult);
      }

      if (!m_ApplyOnSelf)
      {
        enterResult.Remove(m_Entity);
      }

      foreach (var exclude in m_Excludes)
      {
        enterResult.Remove(exclude);
      }

      // The index steps back after each removal so the next element is not skipped.
      for (int i = 0; i < enterResult.Count; i++)
      {
        if (!ApplyLaneFilter(enterResult[i]))
        {
          enterResult.RemoveAt(i);
          --i;
          continue;
        }
      }

      // An entity found again is removed from entered and exited and stays; an entity not found
      // again moves to exited.
      for (int i = 0; i < stayResult.Count; i++)
      {
        var staying = stayResult[i];
        if (enterResult.Remove(staying))
        {
          exitResult.Remove(staying);
        }
        else
        {
          if (!exitResult.Contains(staying))
          {
            exitResult.Add(staying);
          }
          stayResult.RemoveAt(i);
          --i;
        }
      }

      // Destroyed entities test as false in Unity and are dropped from all three lists.
      Sanify(enterResult);
      Sanify(stayResult);
      Sanify(exitResult);

      if (m_Filter)
      {
        // The filter sees all three lists together, so a count limit applies across them; each
        // list then keeps only the members the filter returned.
        var entities = enterResult.Union(stayResult).Union(exitResult);
        var filtered = m_Filter.ApplyFilter(entities);

        SanifyWithFilter(enterResult, filtered);
        SanifyWithFilter(stayResult, filtered);
        SanifyWithFilter(exitResult, filtered);
      }
    }

    private void Sanify(System.Collections.Generic.List<Entity> entities)
    {
      for (int i = 0; i < entities.Count; i++)
      {
        if (!entities[i])
        {
          entities.RemoveAt(i);
          --i;
          continue;
        }
      }
    }

    private void SanifyWithFilter(System.Collections.Generic.List<Entity> entities, System.Collections.Generic.IEnumerable<Entity> filtered)
    {
      for (int i = 0; i < entities.Count; i++)
      {
        if (!filtered.Contains(entities[i]))
        {
          entities.RemoveAt(i);
          --i;
          continue;
        }
      }
    }

    /// <summary>
    /// Selects the original entities adjacent and between+adjacent lanes
    /// if hal-lanes are not allowed for inspected entities.
    /// </summary>
    /// <param name="entity">Enemy Entity.</param>
    private bool ApplyLaneFilter(Entity entity)
    {
      // Entities with no positive lane, and entities allowed on half lanes, never pass.
      if (entity.lane <= 0.0f)
      {
        return false;
      }

      if (entity.allowLaneHalves)
      {
        return false;
      }

      // Filters only non-allowed-half entities

      float lane = m_Entity.lane;
      float enemyLane = entity.lane;


      // Standard lane match
      if (m_LaneRange == 0)
      {
        // A lane range of zero accepts any remaining lane.
        return true;
      }

      // Range will control how far up and down the single lane
      if (m_LaneRange < 0)
      {
        // A negative range matches only the single offset |range| - 1, so -2 accepts lanes exactly
        // one away.
        return ApplyLaneFilterForRange(lane, enemyLane, Mathf.Abs(m_LaneRange) - 1);
      }

      bool canApply = false;

      // A positive range accepts any offset from 0 to range - 1; for example, range 2 from lane 3
      // accepts lanes 2, 3 and 4.
      for (int i = 1; i <= m_LaneRange; i++)
      {
        canApply |= ApplyLaneFilterForRange(lane, enemyLane, i - 1);
      }

      return canApply;
    }

    /// <summary>
    /// Tests with exact float equality whether enemyLane sits exactly laneRange lanes above or
    /// below lane. When the owner is on a half lane the offset shrinks by 0.5, so from lane 2.5 an
    /// offset of 1 matches lanes 2 and 3.
    /// </summary>
    private bool ApplyLaneFilterForRange(float lane, float enemyLane, int laneRange)
    {
      float i = laneRange;
      var floor = (int)lane;

      // The int cast truncates, so any fractional lane takes this branch.
      if (floor != lane)
      {
        i -= 0.5f;
      }

      bool canApply = lane - i == enemyLane;
      canApply |= lane + i == enemyLane;

      return canApply;
    }
  }
}
