/*
 * Shared behaviour for enemies built around a child named Model, which carries the collider,
 * rigidbody and renderers. Collisions reported through the model's CollisionDelegate decide what
 * touching the player does. An ordinary hit goes to the player's EnemyHit. A frenzied player
 * launches the enemy as a free physics body. A size-boosted player or a projectile makes it dizzy,
 * which disables its colliders, shrinks the model to nothing and hides it. While awake, Update
 * runs the subclass's ProcessMovement; while dizzy it runs ProcessDizzy; Reset either restores a
 * stunned enemy where it was hit or recycles it.
 */
using UnityEngine;

public class EnemyBase : GenerationObject
{
    public int m_DizzyCount;

    /// <summary>
    /// (-1,-1,-1) marks that no scale has been recorded yet; VisualDizzy stores the model's scale
    /// here before shrinking it so Init can restore it.
    /// </summary>
    protected Vector3 m_InitScale = new Vector3(-1, -1, -1);
    public float m_HorizontalRange = 5f;
    public float m_Speed = 2f;
    public float m_DizzyTime = 4f;
    protected GameObject m_Coin;
    protected GameObject m_StunObject;
    protected Animator m_Animator;
    protected Transform m_Model;

    public bool m_ForceAttack;

    public bool m_IsDizzy;
    public bool m_DieFromFrenzy;
    protected float m_DizzyTimer;
    /// <summary>
    /// Captured by Update on the first awake frame while it is zero; OnDisable clears it, so a
    /// reused enemy takes its new spot as the origin of its movement.
    /// </summary>
    public Vector3 m_InitPosition;
    protected Vector3 m_DizzyPosition;
    public bool m_ReactivateAfterFail;
    public float m_VerticalRange;

    public override void Init()
    {
        m_Model = transform.Find("Model");

        if (m_InitScale != new Vector3(-1, -1, -1))
        {
            m_Model.transform.localScale = m_InitScale;
        }

        m_Model.tag = "Enemy";
        m_Model.GetComponent<CollisionDelegate>().SetDelegate(new CollisionDel(Collision));
        // Physics is restored from a possible frenzy launch before WakeUp turns the colliders back
        // on.
        ResetFrenzy();
        WakeUp();
        EnableRenderers(true);

        m_DizzyCount = 0;
    }

    public void Reset()
    {
        // An enemy not stunned since its last Init is left untouched.
        if (m_DizzyCount == 0) return;

        if (m_ReactivateAfterFail)
        {
            // The enemy is moved back to where it was stunned before Init rebuilds its state.
            transform.position = m_DizzyPosition;
            Init();
        }
        else
        {
            transform.Recycle();
        }

        m_DizzyCount = 0;
    }

    public virtual void SetDizzy()
    {
        OuchSound();
        m_DizzyCount++;
        m_IsDizzy = true;
        // ProcessDizzy counts this down and calls WakeUp once it runs out, 4 s by default, unless
        // a subclass overrides ProcessDizzy.
        m_DizzyTimer = m_DizzyTime;

        if (m_StunObject != null)
        {
            m_StunObject.SetActive(true);
        }

        if (m_Model != null)
        {
            VisualDizzy();
            m_DizzyPosition = transform.position;
            Collider[] vCollider = m_Model.GetComponents<Collider>();

            foreach (Collider col in vCollider)
            {
                col.enabled = false;
            }

            // Kinematic with its colliders off, the stunned model neither falls nor touches
            // anything.
            m_Model.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    public Transform GetModel()
    {
        return m_Model;
    }

    private void Update()
    {
        if (m_DieFromFrenzy) return;

        if (!m_IsDizzy)
        {

            if (m_InitPosition == Vector3.zero)
            {
                m_InitPosition = transform.position;
            }
            ProcessMovement();
        }
        else
        {
            ProcessDizzy();
        }
    }

    private void OuchSound()
    {
        App.m_Instance.Get<Sounds>().PlayRandomSoundAt(new System.Collections.Generic.List<SoundClips>() { SoundClips.KillEnemyOuch1, SoundClips.KillEnemyOuch2, SoundClips.KillEnemyOuch3, SoundClips.KillEnemyOuch4 }, transform.position);
    }

    protected virtual void Collision(GameObject g)
    {
        // A dizzy enemy ignores the player, while the projectile check below applies whether or
        // not it is dizzy.
        if (g.CompareTag("Player") && !m_IsDizzy)
        {
            CustomCharacterMotor vPlayer = g.GetComponent<CustomCharacterMotor>();

            if (!vPlayer.IsUnhittable())
            {
                // Frenzy is checked before boosted size; both pass true as the third argument of
                // EnemyHit, while an ordinary hit passes m_ForceAttack and false.
                if (vPlayer.IsFrenzy())
                {
                    OuchSound();
                    App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.KillEnemyShield, g.transform.position);
                    vPlayer.EnemyHit(this, false, true);
                    DieFromFrenzy();
                }
                else if (vPlayer.IsBoostedSize())
                {
                    OuchSound();
                    App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.KillEnemyDoubleSize, g.transform.position);
                    vPlayer.EnemyHit(this, false, true);
                    SetDizzy();
                    // The boosted case sets m_DieFromFrenzy, which stops Update, but gives the
                    // body no launch velocity.
                    DieFromFrenzy(false);
                }
                else
                {
                    vPlayer.EnemyHit(this, m_ForceAttack, false);
                }
            }
        }

        if (g.CompareTag("Projectile"))
        {
            SetDizzy();
        }
    }

    protected virtual void VisualDizzy()
    {
        bool boost = App.m_Instance.Get<Prefabs>().IsAnyPlayerBoosted();

        m_InitScale = m_Model.transform.localScale;

        // Shrinks from Vector3.one to zero over 0.7 s, or 0.1 s when any player is boosted; when
        // it finishes it spawns smoke, hides the renderers and removes the tween component.
        TweenScale vTween = TweenScale.Begin(m_Model.gameObject, boost ? 0.1f : 0.7f, Vector3.one, Vector3.zero, 0, UITweener.Method.BounceOut);
        vTween.onFinished = delegate ()
        {
            App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.SmokeOut, transform.position, 1f);
            EnableRenderers(false);

            TweenScale tween = m_Model.GetComponent<TweenScale>();
            if (tween != null)
            {
                Destroy(tween);
            }
        };
    }

    protected virtual void EnableRenderers(bool value)
    {
        Renderer[] vRenderers = m_Model.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < vRenderers.Length; i++)
        {
            vRenderers[i].enabled = value;
        }
    }

    protected virtual void DieFromFrenzy(bool addForce = true)
    {
        m_DieFromFrenzy = true;

        Rigidbody vBody = m_Model.GetComponent<Rigidbody>();
        vBody.isKinematic = false;

        vBody.constraints = RigidbodyConstraints.None;

        if (addForce)
        {
            // Equal odds of flying left or right: the velocity is 8.5 along the model's right or
            // left axis plus 7 upward.
            if (UnityEngine.Random.value > 0.5f)
            {
                vBody.velocity = m_Model.transform.right * -8.5f + Vector3.up * 7f;
            }
            else
            {
                vBody.velocity = m_Model.transform.right * 8.5f + Vector3.up * 7f;
            }
        }

        vBody.mass = 0.1f;
    }

    protected virtual void ResetFrenzy()
    {
        Rigidbody vBody = m_Model.GetComponent<Rigidbody>();
        vBody.isKinematic = false;//to work well on frenzy mode
        vBody.velocity = Vector3.zero;
        vBody.transform.localPosition = Vector3.zero;
        // Facing 180° about Y is the model's resting pose; flying enemies snap to the same pose
        // when their path is still.
        vBody.transform.localRotation = Quaternion.Euler(0, 180f, 0);

        // While alive the body can move only vertically and cannot rotate; horizontal motion comes
        // from subclasses writing m_Model.position.
        vBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

        vBody.mass = 1f;
        m_DieFromFrenzy = false;
    }

    protected virtual void ProcessMovement()
    {
    }

    protected virtual void ProcessDizzy()
    {
        if (m_IsDizzy)
        {
            if (m_DizzyTimer > 0f)
            {
                // Decreases each frame; on the first frame it is at or below zero, WakeUp ends the
                // stun.
                m_DizzyTimer -= Time.deltaTime;
            }
            else
            {
                WakeUp();
            }
        }
    }

    protected void RotateTowardsPosition(Vector3 direction)
    {
        // Turns at most 10 rad/s toward the flat part of direction; the y component is ignored.
        Vector3 vTarget = Vector3.RotateTowards(m_Model.forward, m_Model.forward + new Vector3(direction.x, 0, direction.z), Time.deltaTime * 10f, 0.1f);
        m_Model.rotation = Quaternion.LookRotation(vTarget);
    }

    protected virtual void WakeUp()
    {
        m_Model.GetComponent<Rigidbody>().isKinematic = false;

        Collider[] vCollider = m_Model.GetComponents<Collider>();

        foreach (Collider col in vCollider)
        {
            col.enabled = true;
        }

        m_IsDizzy = false;
        m_DizzyTimer = 0;

        if (m_StunObject != null)
        {
            m_StunObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the carried coin into the world at its current position plus offset, and clears m_Coin
    /// so the same coin drops only once.
    /// </summary>
    protected void DropCoin(Vector3 offset = new Vector3())
    {
        if (m_Coin != null)
        {
            m_Coin.SetActive(true);
            m_Coin.transform.parent = null;
            m_Coin.transform.position += offset;
            m_Coin = null;
        }
    }

    void OnDisable()
    {
        m_InitPosition = Vector3.zero;
    }
}
