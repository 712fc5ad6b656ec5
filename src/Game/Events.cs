/*
 * Routes gameplay messages to components through Unity's ExecuteEvents. Each public method packs
 * its arguments into an event-data object and calls ExecuteEvents.Execute on one target
 * GameObject, using a cached static delegate that casts the data and calls the matching handler
 * method on every component of that object implementing the interface. The spawn path is the one
 * with real work: it loads a prefab through a property provider, clones it, names and places it,
 * parents it, and then raises IEntitySpawn before ISpawn on the clone. Projectile shots also clone
 * first, so the shot event reaches the new instance rather than the prefab. Nothing is shared
 * between calls except the readonly delegates, and each call returns only after all handlers have
 * run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
  /// <summary>
  /// Needs no setup and holds no mutable state, so any component can call it directly; the only
  /// ordering rules are those inside the spawn path below.
  /// </summary>
  public static class Events
  {
    /// <summary>
    /// The three short Spawn overloads all forward to the seven-argument version, with a null
    /// parent and an identity pose at the origin as defaults.
    /// </summary>
    private static Entity Spawn(Data.PlayerType player, Data.PropertyProvider provider, int level, Entity entity)
    {
      // With no parent and a zero pose, the clone is placed at the world origin with no rotation.
      return Spawn (player, provider, level, entity, null, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// The zero pose is applied before parenting and kept as a world pose, so the clone stays at
    /// the world origin rather than at the parent's origin; its local values become the inverse of
    /// the parent's transform.
    /// </summary>
    private static Entity Spawn(Data.PlayerType player, Data.PropertyProvider provider, int level, Entity entity, Transform parent)
    {
      return Spawn (player, provider, level, entity, parent, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// No parent here, so the position and rotation are final world values.
    /// </summary>
    private static Entity Spawn(Data.PlayerType player, Data.PropertyProvider provider, int level, Entity entity, Vector3 position, Quaternion rotation)
    {
      return Spawn (player, provider, level, entity, null, position, rotation);
    }

    /// <summary>
    /// Clones the prefab, names it, applies the pose, optionally parents it, then raises both spawn
    /// events on the clone and returns it; the handlers see a fully placed and parented object.
    /// </summary>
    private static Entity Spawn(Data.PlayerType player, Data.PropertyProvider provider, int level, Entity entity, Transform parent, Vector3 position, Quaternion rotation)
    {
      // Instantiating a component clones its whole GameObject and returns the matching component
      // on the clone, so obj is the new Entity and the prefab is untouched.
      var obj = GameObject.Instantiate (entity);

      // The name is the provider's resource path, one space, then the provider id, so clones of
      // one provider share a name and differ only by their position in the hierarchy.
      obj.name = provider.GetEntityResourcesPath () + " " + provider.id;

      var tr = obj.transform;

      // The clone has no parent yet, so local and world coordinates are the same at this point.
      tr.localPosition = position;
      tr.localRotation = rotation;

      if (parent) 
      {
        // Position and rotation were set while the object had no parent, so they are a world pose;
        // passing true to SetParent keeps that world pose, and the local values become whatever
        // puts it there under the parent. SpawnEntities therefore converts pivot poses to world
        // space before calling here.
        tr.SetParent (parent, true);
      }

      // The event carries the pose exactly as it was passed in, which is the world pose, not the
      // local values that SetParent produced.
      var eventData = new SpawnEventData() 
        {
          player = player,
          definition = provider,
          entity = obj,
          level = level,
          position = position,
          rotation = rotation
        };

      // IEntitySpawn handlers run before ISpawn handlers, and both receive the same eventData
      // instance, so anything an earlier handler writes into it is visible to the later ones.
      ExecuteEvents.Execute<IEntitySpawn>(obj.gameObject, eventData, s_EntitySpawn);
      ExecuteEvents.Execute<ISpawn>(obj.gameObject, eventData, s_Spawn);

      return obj;
    }

    /// <summary>
    /// Creates one instance of the provider's entity per pivot, placed at that pivot's local pose
    /// taken relative to parent, and writes the new entities into result in pivot order.
    /// </summary>
    public static void SpawnEntities(Data.PlayerType player, Data.PropertyProvider provider, int level, Transform parent, List<Transform> pivots, List<Entity> result)
    {
      // An empty pivot list returns before Clear, so result keeps whatever it held; callers should
      // not rely on it being emptied in that case.
      if (pivots.Count == 0)
        return;

      // The list is reused and refilled, so index i of result matches pivots[i] once the loop
      // finishes.
      result.Clear ();

      // The prefab is loaded once and reused for every pivot instead of being loaded per instance.
      var entity = provider.Load ();

      foreach (var pivot in pivots)
      {
        // The pivot's localPosition is read as if it were relative to parent, whatever the pivot's
        // own parent is. For example, a parent at (10,0,0) with no rotation and unit scale and a
        // pivot at local (0,0,2) gives world (10,0,2); after SetParent keeps that world pose, the
        // clone's local position is (0,0,2) again.
        var position = parent ? parent.TransformPoint (pivot.localPosition) : pivot.localPosition;
        // Composing the parent's world rotation with the pivot's local rotation gives the world
        // rotation that becomes the pivot's local rotation once the clone is parented.
        var rotation = parent ? parent.rotation * pivot.localRotation : pivot.localRotation;

        var obj = Spawn (player, provider, level, entity, parent, position, rotation);

        result.Add (obj);
      }
    }

    /// <summary>
    /// Loads the prefab on every call, then spawns it at a world pose; if parent is set, the clone
    /// keeps that world pose under it.
    /// </summary>
    public static Entity SpawnEntity(Data.PlayerType player, Data.PropertyProvider provider, int level, Transform parent, Vector3 position, Quaternion rotation)
    {
      var entity = provider.Load ();

      return Spawn (player, provider, level, entity, parent, position, rotation);
    }

    /// <summary>
    /// Places the clone at the world origin before parenting, as described on the forwarding
    /// overload, so it does not appear at the parent's position.
    /// </summary>
    public static Entity SpawnEntity(Data.PlayerType player, Data.PropertyProvider provider, int level, Transform parent)
    {
      var entity = provider.Load ();

      return Spawn (player, provider, level, entity, parent);
    }

    /// <summary>
    /// Spawns at the root of the scene, using position and rotation as world values.
    /// </summary>
    public static Entity SpawnEntity(Data.PlayerType player, Data.PropertyProvider provider, int level, Vector3 position, Quaternion rotation)
    {
      var entity = provider.Load ();

      return Spawn (player, provider, level, entity, position, rotation);
    }

    /// <summary>
    /// Only raises IDespawn on the entity's object; the object stays in the scene unless some
    /// handler removes it.
    /// </summary>
    public static void Despawn(Entity entity)
    {
      var eventData = new DespawnEventData() 
        {
          entity = entity
        };

      ExecuteEvents.Execute<IDespawn>(entity.gameObject, eventData, s_Despawn);
    }

    /// <summary>
    /// Sends null data; s_Die ignores its data argument, so IDie handlers receive no information
    /// about what caused the death.
    /// </summary>
    public static void Kill(Entity entity)
    {
      ExecuteEvents.Execute<IDie>(entity.gameObject, null, s_Die); 
    }

    /// <summary>
    /// The event goes to the target's object, and the aggro component that chose it travels as
    /// sender, so handlers know which aggressor has picked them.
    /// </summary>
    public static void SetTarget(EntityAggro sender, Target target)
    {
      var eventData = new TargetEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<ITarget>(target.gameObject, eventData, s_TargetSet); 
    }

    /// <summary>
    /// Mirrors SetTarget with the same data shape; only the handler method differs.
    /// </summary>
    public static void UnsetTarget(EntityAggro sender, Target target)
    {
      var eventData = new TargetEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<ITarget>(target.gameObject, eventData, s_TargetUnset); 
    }

    /// <summary>
    /// Begin, Apply and End all send ModifierEventData holding only the sender; the receiving
    /// entity is implied by the object the event is sent to.
    /// </summary>
    public static void ModifierBegin(AreaModifier sender, Entity target)
    {
      var eventData = new ModifierEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<IModifier>(target.gameObject, eventData, s_ModifierBegin); 
    }

    public static void ModifierApply(AreaModifier sender, Entity target)
    {
      var eventData = new ModifierEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<IModifier>(target.gameObject, eventData, s_ModifierApply); 
    }

    public static void ModifierEnd(AreaModifier sender, Entity target)
    {
      var eventData = new ModifierEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<IModifier>(target.gameObject, eventData, s_ModifierEnd); 
    }

    /// <summary>
    /// Sent to the victim's object, with the attacker recorded as source, so IDamage handlers on
    /// dst decide how the amount is applied.
    /// </summary>
    public static void Damage(Entity src, Entity dst, float damage, Data.WeaponType weapon)
    {
      var eventData = new DamageEventData() 
        {
          weapon = weapon,
          damage = damage,
          source = src
        };

      ExecuteEvents.Execute<IDamage>(dst.gameObject, eventData, s_Damage); 
    }

    /// <summary>
    /// Raised on the shooter itself with null data; s_Shoot never reads the data.
    /// </summary>
    public static void Shoot(Entity src)
    {
      ExecuteEvents.Execute<IShoot>(src.gameObject, null, s_Shoot); 
    }

    /// <summary>
    /// Same as the Entity overload but accepts any GameObject, so objects without an Entity
    /// component can receive damage through the same s_Damage delegate.
    /// </summary>
    public static void Damage(Entity src, GameObject dst, float damage, Data.WeaponType weapon)
    {
      var eventData = new DamageEventData() 
        {
          weapon = weapon,
          damage = damage,
          source = src
        };

      ExecuteEvents.Execute<IDamage>(dst, eventData, s_Damage); 
    }

    /// <summary>
    /// Heals an arbitrary object; the sender field is left at its default, so handlers must allow a
    /// heal with no area modifier behind it.
    /// </summary>
    public static void Heal(GameObject gameObject, float amount)
    {
      var eventData = new HealEventData() 
        {
          amount = amount
        };

      ExecuteEvents.Execute<IHeal>(gameObject, eventData, s_Heal); 
    }

    /// <summary>
    /// Heal from an area modifier; both overloads share s_Heal, and only this one fills sender.
    /// </summary>
    public static void Heal(Entity target, HealAreaModifier sender, float amount)
    {
      var eventData = new HealEventData() 
        {
          sender = sender,
          amount = amount
        };

      ExecuteEvents.Execute<IHeal>(target.gameObject, eventData, s_Heal); 
    }

    /// <summary>
    /// The id parameter is stored as troopId; it is passed through unchanged and read only by
    /// IMorph handlers.
    /// </summary>
    public static void Morph(Entity target, int id)
    {
      var eventData = new MorphEventData() 
        {
          troopId = id
        };

      ExecuteEvents.Execute<IMorph>(target.gameObject, eventData, s_Morph); 
    }

    /// <summary>
    /// hp and relative are passed through untouched; whether hp is an absolute or a relative amount
    /// is decided by the handler from the flag.
    /// </summary>
    public static void EqualizeHull(Entity target, float hp, bool relative)
    {
      var eventData = new EqualizeHullEventData() 
        {
          hp = hp,
          relative = relative
        };

      ExecuteEvents.Execute<IEqualizeHull>(target.gameObject, eventData, s_EqualizeHull); 
    }

    /// <summary>
    /// Set, Apply and Unset of persistent damage carry the same PersistentDamage object, so a
    /// handler can match an Unset to the earlier Set by reference.
    /// </summary>
    public static void SetPersistentDamage(Entity target, PersistentDamage persistentDamage)
    {
      var eventData = new PersistentDamageEventData() 
        {
          persistentDamage = persistentDamage
        };

      ExecuteEvents.Execute<IPersistentDamage>(target.gameObject, eventData, s_PersistentDamageSet); 
    }

    public static void ApplyPersistentDamage(Entity target, PersistentDamage persistentDamage)
    {
      var eventData = new PersistentDamageEventData() 
        {
          persistentDamage = persistentDamage
        };

      ExecuteEvents.Execute<IPersistentDamage>(target.gameObject, eventData, s_PersistentDamageApply); 
    }

    public static void UnsetPersistentDamage(Entity target, PersistentDamage persistentDamage)
    {
      var eventData = new PersistentDamageEventData() 
        {
          persistentDamage = persistentDamage
        };

      ExecuteEvents.Execute<IPersistentDamage>(target.gameObject, eventData, s_PersistentDamageUnset); 
    }

    /// <summary>
    /// Does not clone anything; it raises IFrigateSpawn on an entity that already exists and passes
    /// the turret layout to its handlers.
    /// </summary>
    public static void SpawnFrigate(Entity entity, Data.TurretSetLayout turretSetLayout)
    {
      var eventData = new FrigateSpawnEventData() 
        {
          entity = entity,
          turretSetLayout = turretSetLayout
        };

      ExecuteEvents.Execute<IFrigateSpawn>(entity.gameObject, eventData, s_FrigateSpawn); 
    }

    /// <summary>
    /// Sent to the projectile's own object, so the projectile's IProjectile handlers stop it, and
    /// sender tells them which shooter requested it.
    /// </summary>
    public static void StopProjectile(Shoot sender, Projectile projectile)
    {
      var eventData = new ProjectileEventData() 
        {
          projectile = projectile,
          sender = sender
        };

      ExecuteEvents.Execute<IProjectile>(projectile.gameObject, eventData,s_ProjectileStop); 
    }

    /// <summary>
    /// Clones the projectile prefab and raises the shot event on the clone with persistent set to
    /// true and the three persistent values; pivot is only passed along, and this method does not
    /// position the clone itself.
    /// </summary>
    public static Projectile ShootPersistentProjectile(Projectile projectile, Transform pivot, Shoot sender, Target receiver, float damage, float persistentDamage, float persistentRate, float persistentTime)
    {
      var obj = GameObject.Instantiate (projectile);

      var eventData = new ProjectileEventData() 
        {
          projectile = obj,
          pivot = pivot,
          sender = sender,
          receiver = receiver,
          damage = damage,
          persistent = true,
          persistentDamage = persistentDamage,
          persistentRate = persistentRate,
          persistentTime = persistentTime
        };

      // The event goes to the clone, not to the prefab argument, so the handlers set up the
      // instance that will fly.
      ExecuteEvents.Execute<IProjectile>(obj.gameObject, eventData, s_ProjectileShot);

      return obj;
    }

    /// <summary>
    /// Same as the persistent variant, but the persistent flag and values keep their defaults in
    /// ProjectileEventData.
    /// </summary>
    public static Projectile ShootProjectile(Projectile projectile, Transform pivot, Shoot sender, Target receiver, float damage)
    {
      var obj = GameObject.Instantiate (projectile);

      var eventData = new ProjectileEventData() 
        {
          projectile = obj,
          pivot = pivot,
          sender = sender,
          receiver = receiver,
          damage = damage
        };

      ExecuteEvents.Execute<IProjectile>(obj.gameObject, eventData, s_ProjectileShot);

      return obj;
    }

    /// <summary>
    /// Reported to the shooter's object, not to the receiver or the projectile, so the Shoot side
    /// learns that its projectile landed.
    /// </summary>
    public static void ProjectileHits(Shoot sender, Projectile projectile, Target receiver, float damage)
    {
      var eventData = new ProjectileResultEventData() 
        {
          projectile = projectile,
          sender = sender,
          receiver = receiver,
          damage = damage
        };

      ExecuteEvents.Execute<IProjectileResult>(sender.gameObject, eventData, s_ProjectileHits);
    }

    /// <summary>
    /// Same data and target as ProjectileHits; only the handler method differs, so the caller alone
    /// decides whether a hit counts as a kill.
    /// </summary>
    public static void ProjectileKills(Shoot sender, Projectile projectile, Target receiver, float damage)
    {
      var eventData = new ProjectileResultEventData() 
        {
          projectile = projectile,
          sender = sender,
          receiver = receiver,
          damage = damage
        };

      ExecuteEvents.Execute<IProjectileResult>(sender.gameObject, eventData, s_ProjectileKills);
    }

    /// <summary>
    /// The buff provider travels by reference, so UnsetBuff can be matched to its SetBuff by that
    /// same provider.
    /// </summary>
    public static void SetBuff(Entity receiver, IBuffProvider buff)
    {
      var eventData = new BuffEventData() 
        {
          receiver = receiver,
          buff = buff
        };

      ExecuteEvents.Execute<IBuff>(receiver.gameObject, eventData, s_BuffSet);
    }

    public static void UnsetBuff(Entity receiver, IBuffProvider buff)
    {
      var eventData = new BuffEventData() 
        {
          receiver = receiver,
          buff = buff
        };

      ExecuteEvents.Execute<IBuff>(receiver.gameObject, eventData, s_BuffUnset);
    }

    /// <summary>
    /// Starts protection on the target for the given time, recording the area modifier that granted
    /// it.
    /// </summary>
    public static void ProtectBegin(Entity target, float time, ProtectAreaModifier sender)
    {
      var eventData = new ProtectEventData() 
        {
          receiver = target,
          sender = sender,
          time = time,
        };

      ExecuteEvents.Execute<IProtect>(target.gameObject, eventData, s_ProtectBegin); 
    }

    /// <summary>
    /// time and sender default to 0 and null, so protection can be ended without knowing its
    /// source; handlers must accept a null sender.
    /// </summary>
    public static void ProtectEnd(Entity target, float time = 0, ProtectAreaModifier sender = null)
    {
      var eventData = new ProtectEventData() 
        {
          receiver = target,
          sender = sender,
          time = time,
        };

      ExecuteEvents.Execute<IProtect>(target.gameObject, eventData, s_ProtectEnd); 
    }

    /// <summary>
    /// Rewind has three phases sent to the same IRewind interface: Begin, Apply and End, each
    /// handled by its own delegate.
    /// </summary>
    public static void RewindBegin(Entity target, float time, RewindAreaModifier sender)
    {
      var eventData = new RewindEventData() 
        {
          receiver = target,
          sender = sender,
          time = time,
        };

      ExecuteEvents.Execute<IRewind>(target.gameObject, eventData, s_RewindBegin); 
    }

    /// <summary>
    /// Like ProtectEnd, the defaults allow ending a rewind without a duration or a modifier.
    /// </summary>
    public static void RewindEnd(Entity target, float time = 0, RewindAreaModifier sender = null)
    {
      var eventData = new RewindEventData() 
        {
          receiver = target,
          sender = sender,
          time = time,
        };

      ExecuteEvents.Execute<IRewind>(target.gameObject, eventData, s_RewindEnd); 
    }

    /// <summary>
    /// Apply takes the same defaults as End, so it can be raised with only a target.
    /// </summary>
    public static void RewindApply(Entity target, float time = 0, RewindAreaModifier sender = null)
    {
      var eventData = new RewindEventData() 
        {
          receiver = target,
          sender = sender,
          time = time,
        };

      ExecuteEvents.Execute<IRewind>(target.gameObject, eventData, s_RewindApply); 
    }

    /// <summary>
    /// FreezeEventData holds only the modifier; the frozen entity is implied by the object
    /// receiving the event.
    /// </summary>
    public static void Freeze(Entity receiver, FreezeAreaModifier sender)
    {
      var eventData = new FreezeEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<IFreeze>(receiver.gameObject, eventData, s_Freeze);
    }

    public static void StopFreeze(Entity receiver, FreezeAreaModifier sender)
    {
      var eventData = new FreezeEventData() 
        {
          sender = sender
        };

      ExecuteEvents.Execute<IFreeze>(receiver.gameObject, eventData, s_StopFreeze); 
    }

    /// <summary>
    /// Sends an empty HalverEventData, so its target field is left unset; IHalver handlers have to
    /// accept that case.
    /// </summary>
    public static void Halver(GameObject gameObject)
    {
      var eventData = new HalverEventData();

      ExecuteEvents.Execute<IHalver>(gameObject, eventData, s_Halver); 
    }

    /// <summary>
    /// The field named target is filled with the sending area modifier, not with the receiver.
    /// </summary>
    public static void Halver(Entity receiver, HalverAreaModifier sender)
    {
      var eventData = new HalverEventData() 
        {
          target = sender
        };

      ExecuteEvents.Execute<IHalver>(receiver.gameObject, eventData, s_Halver); 
    }

    /// <summary>
    /// Every delegate below has the same shape: ValidateEventData casts the base data to the
    /// expected type and throws ArgumentException if it is a different type, then the matching
    /// handler method is called.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<ISpawn> s_Spawn = delegate(ISpawn handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<SpawnEventData>(data);

      handler.OnSpawn(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IDespawn> s_Despawn = delegate(IDespawn handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<DespawnEventData>(data);
        
      handler.OnDespawn(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IFxSpawn> s_FxSpawn = delegate(IFxSpawn handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FxSpawnEventData>(data);

      handler.OnSpawnFx(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IFxDespawn> s_FxDespawn = delegate(IFxDespawn handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FxDespawnEventData>(data);

      handler.OnDespawnFx(castedEventData);  
    };

    /// <summary>
    /// Uses the same SpawnEventData as s_Spawn; the two are separate only so the spawn path can
    /// call the IEntitySpawn and ISpawn interfaces one after the other.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IEntitySpawn> s_EntitySpawn = delegate(IEntitySpawn handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<SpawnEventData>(data);
      
      handler.OnSpawn(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IFrigateSpawn> s_FrigateSpawn = delegate(IFrigateSpawn handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FrigateSpawnEventData>(data);

      handler.OnFrigateSpawn(castedEventData);  
    };

    /// <summary>
    /// Never reads data, which is why Kill can pass null.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IDie> s_Die = delegate(IDie handler, BaseEventData data)
    {
      handler.OnDead();  
    };

    /// <summary>
    /// Also ignores data, matching the null that Shoot passes.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IShoot> s_Shoot = delegate(IShoot handler, BaseEventData data)
    {
      handler.OnShoot();  
    };
    
    /// <summary>
    /// Set and Unset for targets share ITarget and TargetEventData and differ only in which handler
    /// method runs.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<ITarget> s_TargetSet = delegate(ITarget handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<TargetEventData>(data);

      handler.OnTargetSet(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<ITarget> s_TargetUnset = delegate(ITarget handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<TargetEventData>(data);

      handler.OnTargetUnset(castedEventData);  
    };

    /// <summary>
    /// The three modifier delegates validate the same data type, so sender is available in every
    /// phase.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IModifier> s_ModifierBegin = delegate(IModifier handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<ModifierEventData>(data);

      handler.OnModifierBegin(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IModifier> s_ModifierApply = delegate(IModifier handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<ModifierEventData>(data);

      handler.OnModifierApply(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IModifier> s_ModifierEnd = delegate(IModifier handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<ModifierEventData>(data);

      handler.OnModifierEnd(castedEventData);  
    };

    /// <summary>
    /// Shared by both Damage overloads, so handlers see one data shape whichever overload was used.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IDamage> s_Damage = delegate(IDamage handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<DamageEventData>(data);

      handler.OnDamage(castedEventData); 
    };

    private static readonly ExecuteEvents.EventFunction<IHeal> s_Heal = delegate(IHeal handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<HealEventData>(data);

      handler.OnHeal(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IMorph> s_Morph = delegate(IMorph handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<MorphEventData>(data);

      handler.OnMorph(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IProtect> s_ProtectBegin = delegate(IProtect handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<ProtectEventData>(data);
      
      handler.OnProtectBegin(castedEventData);  
    };
    
    private static readonly ExecuteEvents.EventFunction<IProtect> s_ProtectEnd = delegate(IProtect handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<ProtectEventData>(data);
      
      handler.OnProtectEnd(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IRewind> s_RewindBegin = delegate(IRewind handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<RewindEventData>(data);
      
      handler.OnRewindBegin(castedEventData);  
    };

    /// <summary>
    /// Each rewind delegate calls its own phase method; which phase runs depends only on the
    /// delegate passed to Execute.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IRewind> s_RewindApply = delegate(IRewind handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<RewindEventData>(data);
      
      handler.OnRewindApply(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IRewind> s_RewindEnd = delegate(IRewind handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<RewindEventData>(data);
      
      handler.OnRewindEnd(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IEqualizeHull> s_EqualizeHull = delegate(IEqualizeHull handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<EqualizeHullEventData>(data);

      handler.OnEqualizeHull(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IPersistentDamage> s_PersistentDamageSet = delegate(IPersistentDamage handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<PersistentDamageEventData>(data);      

      handler.OnPersistentDamageSet(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IPersistentDamage> s_PersistentDamageUnset = delegate(IPersistentDamage handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<PersistentDamageEventData>(data);      

      handler.OnPersistentDamageUnset(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IPersistentDamage> s_PersistentDamageApply = delegate(IPersistentDamage handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<PersistentDamageEventData>(data);      

      handler.OnPersistentDamageApply(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IBuff> s_BuffSet = delegate(IBuff handler, BaseEventData data)
    {   
      var castedEventData = ExecuteEvents.ValidateEventData<BuffEventData>(data);
         
      handler.OnBuffSet(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IBuff> s_BuffUnset = delegate(IBuff handler, BaseEventData data)
    {   
      var castedEventData = ExecuteEvents.ValidateEventData<BuffEventData>(data);
         
      handler.OnBuffUnset(castedEventData);
    };

    /// <summary>
    /// Shared by ShootProjectile and ShootPersistentProjectile; handlers tell the two apart by the
    /// persistent flag in the data.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IProjectile> s_ProjectileShot = delegate(IProjectile handler, BaseEventData data)
    {   
      var castedEventData = ExecuteEvents.ValidateEventData<ProjectileEventData>(data);
         
      handler.OnProjectileShot(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IProjectileResult> s_ProjectileHits = delegate(IProjectileResult handler, BaseEventData data)
    {   
      var castedEventData = ExecuteEvents.ValidateEventData<ProjectileResultEventData>(data);
         
      handler.OnProjectileHits(castedEventData);
    };

    private static readonly ExecuteEvents.EventFunction<IProjectileResult> s_ProjectileKills = delegate(IProjectileResult handler, BaseEventData data)
    {   
      var castedEventData = ExecuteEvents.ValidateEventData<ProjectileResultEventData>(data);
         
      handler.OnProjectileKills(castedEventData);
    };
    
    /// <summary>
    /// Reuses IProjectile and ProjectileEventData, so the interface that handles a shot also
    /// handles its stop.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IProjectile> s_ProjectileStop = delegate(IProjectile handler, BaseEventData data)
    {   
      var castedEventData = ExecuteEvents.ValidateEventData<ProjectileEventData>(data);
         
      handler.OnProjectileStop(castedEventData);
    };

    /// <summary>
    /// Freeze and StopFreeze map to OnFreezeBegin and OnFreezeEnd on the same IFreeze interface.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IFreeze> s_Freeze = delegate(IFreeze handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FreezeEventData>(data);
      
      handler.OnFreezeBegin(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IFreeze> s_StopFreeze = delegate(IFreeze handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FreezeEventData>(data);
      
      handler.OnFreezeEnd(castedEventData);  
    };

    /// <summary>
    /// Fog follows the same begin and end pairing as freeze, with FogEventData holding only the
    /// modifier.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IFog> s_Fog = delegate(IFog handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FogEventData>(data);
      
      handler.OnFogBegin(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<IFog> s_StopFog = delegate(IFog handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<FogEventData>(data);
      
      handler.OnFogEnd(castedEventData);  
    };

    /// <summary>
    /// Used by both Halver overloads, one with an empty data object and one carrying the modifier.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<IHalver> s_Halver = delegate(IHalver handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<HalverEventData>(data);
      
      handler.OnHalver(castedEventData);  
    };

    /// <summary>
    /// Cloak set and unset share CloakEventData, whose target is the receiver itself.
    /// </summary>
    private static readonly ExecuteEvents.EventFunction<ICloak> s_CloakSet = delegate(ICloak handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<CloakEventData>(data);
      
      handler.OnCloakBegin(castedEventData);  
    };

    private static readonly ExecuteEvents.EventFunction<ICloak> s_CloakUnset = delegate(ICloak handler, BaseEventData data)
    {
      var castedEventData = ExecuteEvents.ValidateEventData<CloakEventData>(data);
      
      handler.OnCloakEnd(castedEventData);  
    };

    /// <summary>
    /// Raises IFxSpawn on an effect object that already exists and does not clone it; for a
    /// GameObject, fx.gameObject is the object itself, and time defaults to 0.
    /// </summary>
    public static void SpawnFx(GameObject fx, Entity sender, Entity target, float time = 0)
    {
      var eventData = new FxSpawnEventData () 
      {
        sender = sender,
        target = target,
        time = time
      };
      
      ExecuteEvents.Execute<IFxSpawn> (fx.gameObject, eventData, s_FxSpawn);
    }

    /// <summary>
    /// Sends an empty FxDespawnEventData to the effect object, so its IFxDespawn handlers get no
    /// extra data.
    /// </summary>
    public static void DespawnFx(GameObject fx, Entity sender, Entity target)
    {   
      var eventData = new FxDespawnEventData ();

      ExecuteEvents.Execute<IFxDespawn> (fx, eventData, s_FxDespawn);
    }

    /// <summary>
    /// Sent to the Target's own object, and the data names that same Target as its target.
    /// </summary>
    public static void SetCloak(Target receiver)
    {
      var eventData = new CloakEventData ()
        {
          target = receiver
        };
      
      ExecuteEvents.Execute<ICloak> (receiver.gameObject, eventData, s_CloakSet);
    }

    public static void UnsetCloak(Target receiver)
    {
      var eventData = new CloakEventData ()
        {
          target = receiver
        };
      
      ExecuteEvents.Execute<ICloak> (receiver.gameObject, eventData, s_CloakUnset);
    }

    /// <summary>
    /// Starts fog on the receiver; FogEnd with the same sender is the matching call.
    /// </summary>
    public static void FogBegin(Entity receiver, FogAreaModifier sender)
    {
      var eventData = new FogEventData () 
        {
          sender = sender
        };
      
      ExecuteEvents.Execute<IFog> (receiver.gameObject, eventData, s_Fog);
    }

    public static void FogEnd(Entity receiver, FogAreaModifier sender)
    {
      var eventData = new FogEventData () 
        {
          sender = sender
        };
      
      ExecuteEvents.Execute<IFog> (receiver.gameObject, eventData, s_StopFog);
    }
  }
}
