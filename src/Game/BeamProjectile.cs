/*
 * Draws a projectile as a two-point LineRenderer beam from the start position to the impact
 * position and redraws it every frame while a sender exists. Optional particle effects at both
 * ends are set up for the sender's player. Everything spawned is destroyed together in OnStop.
 */
using UnityEngine;
using Data;

namespace Game
{
  public class BeamProjectile : Projectile
  {
    [SerializeField]
    private ProjectileFx m_BeamStartPrefab;
    [SerializeField]
    private GameObject m_BeamPrefab;
    [SerializeField]
    private ProjectileFx m_BeamEndPrefab;
    [SerializeField]
    private Material[] m_BodyBeamsMaterials;

    [Header("Adjustable Variables")]
    [SerializeField]
    private float m_BeamEndOffset;
    [SerializeField]
    private float m_TextureScrollSpeed;
    [SerializeField]
    private float m_TextureLengthScale;

    private GameObject m_Beam;
    private ProjectileFx m_BeamStart;
    private ProjectileFx m_BeamEnd;
    private LineRenderer m_Line;

    public float beamEndOffset 
    {
      get { return m_BeamEndOffset; }
    }

    public float textureScrollSpeed
    {
      get { return m_TextureScrollSpeed; }
    }

    public float textureLengthScale
    {
      get { return m_TextureLengthScale; }
    }

    void Awake()
    {
      // Each material is copied, so texture scrolling changes this projectile's copies rather than
      // the shared assets.
      for (int i = 0; i < m_BodyBeamsMaterials.Length; i++)
      {
        m_BodyBeamsMaterials[i] = Instantiate(m_BodyBeamsMaterials[i]);
      }
    }

    protected override void OnShot()
    {
      // The projectile starts at the pivot's position and rotation.
      transform.position = m_Pivot.position;
      transform.rotation = m_Pivot.rotation;

      if (!m_BeamPrefab)
      {
        return;
      }

      m_Beam = Instantiate(m_BeamPrefab);
      m_Beam.transform.SetParent(transform, false);
      m_Line = m_Beam.GetComponent<LineRenderer>();
      if (m_BodyBeamsMaterials != null && m_BodyBeamsMaterials.Length > 0)
      {
        // The sender's player value indexes the material array, giving one material per player.
        m_Line.material = m_BodyBeamsMaterials[(int)m_Sender.entity.player];
      }

      if (m_BeamStartPrefab)
      {
        m_BeamStart = Instantiate(m_BeamStartPrefab);
        m_BeamStart.UpdateParticles(m_Sender.entity.player);
      }

      // The end effect exists only when there is a receiver and an end prefab. ShootBeamInDir and
      // DestroyBeam check that the start and end effects exist before using them.
      if (m_Receiver && m_BeamEndPrefab)
      {
        m_BeamEnd = Instantiate(m_BeamEndPrefab, GetImpactPosition(), m_Receiver.transform.rotation);
        m_BeamEnd.UpdateParticles(m_Sender.entity.player);
      }
    }

    protected override void OnUpdate()
    {
      // Redrawing every frame keeps both ends on a moving sender and receiver.
      if (m_Sender != null)
      {
				ShootBeamInDir(GetStartPosition(), GetImpactPosition());
      }
    }


    protected override void OnStop()
    {
      DestroyBeam();
    }

    protected override void OnImpacted()
    {
      if (!m_Receiver)
      {
        return;
      }

      // The force field reacts only when ImpactsShield reports a shield hit.
      if (m_Receiver.forceFieldHit && ImpactsShield())
      {
        m_Receiver.forceFieldHit.OnHit(GetImpactPosition(), 1.0f);
      }
    }

    protected override bool CheckForImpact()
    {
      // Reports an impact on every check.
      return true;
    }

    /// <summary>
    /// Start and end effects are not parented to this object, so each is destroyed separately
    /// before the projectile itself.
    /// </summary>
    void DestroyBeam()
    {
      if (m_Beam)
      {
        Destroy(m_Beam.gameObject);
      }
      if (m_BeamStart)
      {
        Destroy(m_BeamStart.gameObject);
      }
      if (m_BeamEnd)
      {
        Destroy(m_BeamEnd.gameObject);
      }
      Destroy(gameObject);
    }


    void ShootBeamInDir(Vector3 start, Vector3 end)
    {
      
      if (!m_Line)
      {
        return;
      }

      m_Line.positionCount = 2;
      m_Line.SetPosition(0, start);

      if (m_BeamStart)
      {
        m_BeamStart.transform.position = start;
      }
      if (m_BeamEnd)
      {
        m_BeamEnd.transform.position = end;
      }
      m_Line.SetPosition(1, end);

      // Start faces the end and end faces the start, so both effects point along the beam.
      if (m_BeamStart)
      {
        m_BeamStart.transform.LookAt(end);
      }
      if (m_BeamEnd)
      {
        m_BeamEnd.transform.LookAt(start);
      }

      // The texture repeats once per textureLengthScale units, so a beam 6 units long with a scale
      // of 2 tiles three times; the offset falls by textureScrollSpeed per second to scroll it.
      float distance = Vector3.Distance(start, end);
      if (m_BodyBeamsMaterials != null && m_BodyBeamsMaterials.Length > 0)
      {
        m_Line.sharedMaterial.mainTextureScale = new Vector2(distance / textureLengthScale, 1.0f);
        m_Line.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * textureScrollSpeed, 0);
      }
    }
  }
}
