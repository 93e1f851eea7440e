/*
 * Base for trigger-volume pickups. Init binds the enter, exit and stay delegates to the virtual
 * Action methods, so a subclass reacts to a touch by overriding ActionEnter or ActionExit, and
 * callers can swap in other handlers with the Set...Delegate methods. The trigger callbacks filter
 * the other collider by tag and run the delegate, or the Action method directly when the delegate
 * is null. They then recycle the object when m_NeedDeactivation is set. With soft check on,
 * colliders tagged TriggerCheck count as well as the player.
 */
using UnityEngine;

public class CollectableBase : GenerationObject
{
    /// <summary>
    /// When true, the object is recycled right after the enter or exit handler runs, on each
    /// matching touch.
    /// </summary>
    public bool m_NeedDeactivation = false;
    protected OnTriggerAction  m_DelegateEnter = null;
    protected OnTriggerAction m_DelegateExit = null;
    protected OnTriggerAction m_DelegateStay = null;

    /// <summary>
    /// When false, only colliders tagged Player fire the handlers; when true, colliders tagged
    /// TriggerCheck fire them too.
    /// </summary>
    protected bool m_SoftCheck = false;

	public virtual void SetEnterDelegate(OnTriggerAction del)
    {
        m_DelegateEnter = del;
    }

    public virtual void SetStayDelegate(OnTriggerAction del)
    {
        m_DelegateStay = del;
    }

    public virtual void SetExitDelegate(OnTriggerAction del)
    {
        m_DelegateExit = del;
    }

    /// <summary>
    /// Base Init runs first. The delegates are bound to the virtual Action methods, so each
    /// delegate calls whatever override the subclass provides.
    /// </summary>
    public override void Init()
    {
        base.Init();
        SetEnterDelegate(ActionEnter);
        SetExitDelegate(ActionExit);
        SetStayDelegate(ActionStay);
    }

    void OnTriggerEnter(Collider c)
    {
        if (!m_SoftCheck)
        {
            if (c.CompareTag("Player"))
            {
                if (m_DelegateEnter != null)
                {
                    m_DelegateEnter(c.gameObject);
                }
                else
                {
                    ActionEnter(c.gameObject);
                }

                // Recycling comes after the handler, so the handler still runs on the live object.
                if (m_NeedDeactivation)
                {
					transform.Recycle();
                }
            }
        }
        else
        {
            if (c.CompareTag("TriggerCheck") || c.CompareTag("Player"))
            {
                if (m_DelegateEnter != null)
                {
                    m_DelegateEnter(c.gameObject);
                }
                else
                {
                    ActionEnter(c.gameObject);
                }

                if (m_NeedDeactivation)
                {
					transform.Recycle();
                }
            }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter with the exit handler; with m_NeedDeactivation set, leaving the
    /// trigger also recycles the object.
    /// </summary>
    void OnTriggerExit(Collider c)
    {
        if (!m_SoftCheck)
        {
            if (c.CompareTag("Player"))
            {
                if (m_DelegateExit != null)
                {
                    m_DelegateExit(c.gameObject);
                }
                else
                {
                    ActionExit(c.gameObject);
                }

                if (m_NeedDeactivation)
                {
					transform.Recycle();
                }
            }
        }
        else
        {
            if (c.CompareTag("TriggerCheck") || c.CompareTag("Player"))
            {
                if (m_DelegateExit != null)
                {
                    m_DelegateExit(c.gameObject);
                }
                else
                {
                    ActionExit(c.gameObject);
                }

                if (m_NeedDeactivation)
                {
					transform.Recycle();
                }
            }
        }
    }

    /// <summary>
    /// Empty defaults, so a subclass only overrides the events it reacts to.
    /// </summary>
    protected virtual void ActionEnter(GameObject player)
    {
    }

    protected virtual void ActionExit(GameObject player)
    {
    }

    protected virtual void ActionStay(GameObject player)
    {
    }

    void OnDisable()
    {
        // Removes any MoveTowardsTransform added while active, so a reused object starts without a
        // leftover mover.
        MoveTowardsTransform mover = GetComponent<MoveTowardsTransform>();
        if (mover != null)
        {
            Destroy(mover);
        }
    }

    protected void SetSoftCheck(bool value)
    {
        m_SoftCheck = value;
    }
    void OnDrawGizmos()
    {
        // Editor-only view: draws the collider's world bounds as a half-transparent green wire
        // box, and only when a Collider exists.
        if (GetComponent<Collider>() != null)
        {
            Gizmos.color = new Color(0, 1.0f, 0, 0.5f);
            Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center, transform.GetComponent<Collider>().bounds.size);
        }
    }
}
