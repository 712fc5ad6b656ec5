/*
 * Spawns the configured FX and sounds and calls the OnApply hook when chosen entity events occur:
 * spawn, shoot, projectile hit or kill, taking damage, despawn or death. Each handler first sets
 * m_External to the other entity involved, or to null when there is none or it is the owner, then
 * calls Apply. Apply runs once, or with m_Repeat starts a coroutine that repeats at the rate read
 * at spawn. Property names are built from GetEventName, so subclasses get their own keys.
 */
using UnityEngine;
using Data;
using System.Collections.Generic;

namespace Game
{
  public class BehaviourEventTrigger : MonoBehaviour, IDataBind, IEntitySpawn, IDie, ISpawn, IDespawn, IShoot, IProjectileResult, IDamage, IFxProvider
  {
    [Header("When")]
    [SerializeField]
    protected bool m_Repeat;

    [SerializeField]
    protected bool m_OnSpawn;

    [SerializeField]
    protected bool m_OnShoot;

    [SerializeField]
    protected bool m_OnHit;

    [SerializeField]
    protected bool m_OnGotHit;

    [SerializeField]
    protected bool m_OnKill;

    [SerializeField]
    protected bool m_OnDespawn;

    [SerializeField]
    protected bool m_OnDead;

    [Header("FX")]
    [SerializeField]
    protected GameObject m_FxInstance;

    [SerializeField]
    protected GameObject m_FxOnTrigger;
    
    [SerializeField]
    protected string m_FxOnTriggerSound;

    [SerializeField]
    protected GameObject m_FxExternalOnTrigger;

    [SerializeField]
    protected string m_FxExternalOnTriggerSound;


    /// <summary>
    /// Owner, set by IEntitySpawn.OnSpawn and reported as the source of every spawned FX.
    /// </summary>
    protected Entity m_Entity;

    /// <summary>
    /// The other entity of the current trigger, passed as the target of the external FX.
    /// </summary>
    protected Entity m_External;

    protected float m_Rate;

    protected int m_Times;

    IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
    {
      var results = new List<PropertyDefinition>();

      // Subclass suffixes get the same event-name prefix.
      foreach (var suffix in AdditionalSuffixesToExport())
      {
        results.Add(new PropertyDefinition(GetPropertyName(suffix.name), suffix.valueType));
      }

      if (m_Repeat)
      {
        results.Add(new PropertyDefinition(GetPropertyName("times"), PropertyValueType.Int));
        results.Add(new PropertyDefinition(GetPropertyName("rate"), PropertyValueType.Float));
      }

      return results;
    }

    public GameObject fxInstance
    {
      get { return m_FxInstance; }
    }

    public Entity entity
    {
      get { return m_Entity; }
    }

    Transform InstantiateFX(GameObject fx, string sound)
    {
      if (!string.IsNullOrEmpty(sound))
        AudioController.Play(sound);

      if (!fx)
      {
        return null;
      }

      var instance = Instantiate(fx.transform);

      var follow = instance.GetComponent<Interface.Follow>();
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

    /// <summary>
    /// Differs from the other overload only in that SpawnFx reports target instead of the owner as
    /// the affected entity.
    /// </summary>
    Transform InstantiateFX(GameObject fx, Entity target, string sound)
    {
      if (!string.IsNullOrEmpty(sound))
        AudioController.Play(sound);
      
      if (!fx)
      {
        return null;
      }

      var instance = Instantiate(fx.transform);

      var follow = instance.GetComponent<Interface.Follow>();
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

      Events.SpawnFx(instance.gameObject, m_Entity, target);
      return instance;
    }

    protected virtual IEnumerable<PropertyDefinition> AdditionalSuffixesToExport()
    {
      yield break;
    }

    void IEntitySpawn.OnSpawn(SpawnEventData data)
    {
      m_Entity = data.entity;
      m_External = null;
    }

    /// <summary>
    /// With the default event name, "rate" becomes "event_generic_rate".
    /// </summary>
    protected string GetPropertyName(string suffix)
    {
      return "event_" + GetEventName() + "_" + suffix;
    }

    protected virtual string GetEventName() { return "generic"; }

    protected virtual void OnSpawnReady(SpawnEventData data)
    {

    }

    void ISpawn.OnSpawn(SpawnEventData data)
    {
      // Times and rate are read only when repeating, matching what ExportProperties declares.
      if (m_Repeat)
      {
        m_Times = data.definition.GetProperty(GetPropertyName("times")).intValue;
        m_Rate = data.definition.GetProperty(GetPropertyName("rate")).floatValue;
      }

      // Subclasses read their own properties before a spawn trigger can fire.
      OnSpawnReady(data);

      if (m_OnSpawn)
      {
        m_External = null;
        Apply();
      }
    }

    void IShoot.OnShoot()
    {
      if (m_OnShoot)
      {
        m_External = null;
        Apply();
      }
    }

    void IDamage.OnDamage(DamageEventData data)
    {
      if (m_OnGotHit)
      {
        // The damage source is the external entity; it is dropped when the owner damaged itself.
        m_External = data.source;

        if (m_External == m_Entity)
        {
          m_External = null;
        }

        Apply();
      }
    }

    void IProjectileResult.OnProjectileHits(ProjectileResultEventData data)
    {
      if (m_OnHit)
      {
        // Hit and kill both treat the projectile's receiver as the external entity.
        m_External = data.receiver.entity;

        if (m_External == m_Entity)
        {
          m_External = null;
        }

        Apply();
      }
    }

    void IProjectileResult.OnProjectileKills(ProjectileResultEventData data)
    {
      if (m_OnKill)
      {
        m_External = data.receiver.entity;

        if (m_External == m_Entity)
        {
          m_External = null;
        }

        Apply();
      }
    }

    void IDespawn.OnDespawn(DespawnEventData data)
    {
      if (m_OnDespawn)
      {
        m_External = null;
        Apply();
      }
    }

    void IDie.OnDead()
    {
      if (m_OnDead)
      {
        m_External = null;
        Apply();
      }
    }

    void Apply()
    {
      if (m_Repeat)
      {
        // Each trigger starts its own coroutine, so overlapping triggers run side by side.
        StartCoroutine(DoRepeat(m_Times, m_Rate));
      }
      else
      {
        InstantiateFX(m_FxOnTrigger, m_FxOnTriggerSound);
        InstantiateFX(m_FxExternalOnTrigger, m_External, m_FxExternalOnTriggerSound);
        OnApply();
      }
    }

    System.Collections.IEnumerator DoRepeat(int times, float rate)
    {
      // Times of zero or less repeat until the coroutine stops, for example when the object is
      // disabled or destroyed; times 3 with rate 0.5 applies at 0, 0.5 and 1 second. m_External is
      // read on each pass, so a later trigger changes the target of repeats already running.
      for (int i = 0; i < times || times <= 0; ++i)
      {
        InstantiateFX(m_FxOnTrigger, m_FxOnTriggerSound);
        InstantiateFX(m_FxExternalOnTrigger, m_External, m_FxExternalOnTriggerSound);

        OnApply();

        yield return new WaitForSeconds(rate);
      }
    }

    protected virtual void OnApply()
    {

    }
  }
}
