/*
 * Runs a character automatically along a straight path using physics. While ready, FixedUpdate
 * sets the horizontal velocity along m_MoveDirection, feeds the animator, counts time off-screen
 * and jumps at obstacles or gaps. LateUpdate refreshes the grounded state, turns the body toward
 * the move direction and pulls it back onto the line between m_SnapStartPoint and m_SnapEndPoint.
 * SetReady starts a straight 1000-unit path from the current pose, and RotateDirection turns the
 * direction and swaps in a new segment. After more than two seconds unseen, the runner resets
 * itself and deactivates its GameObject.
 */
using UnityEngine;

public class RabbitRunner : MonoBehaviour
{
    public Vector3 m_SnapStartPoint = Vector3.zero;
    public Vector3 m_SnapEndPoint = Vector3.forward * 1000f;

    private Transform m_Model;
    private Rigidbody m_RigidBody;
    private Animator m_Animator;
    private Renderer m_Renderer;
    /// <summary>
    /// Children of FloorChecks; IsGrounded casts one ray down from each.
    /// </summary>
    private Transform[] m_FloorCheckers;

    private float m_Speed = 1f;
    public Vector3 m_MoveDirection = new Vector3(0, 0, 1);

    private bool m_Grounded;
    /// <summary>
    /// True while the last ground hit slopes less than 18° from level.
    /// </summary>
    private bool m_FullGrounded = true;

    /// <summary>
    /// Double-jump state; IsGrounded clears both flags whenever it finds solid ground.
    /// </summary>
    private bool m_FirstJump;
    private bool m_SecondJump;

    public bool m_Ready;

    private float m_InvisibleTimer;
    private float m_InvisibleTime = 2f;

    public void SetReady(bool value)
    {
        m_SnapStartPoint = transform.position;
        // A straight path 1000 units long along the current facing.
        m_SnapEndPoint = transform.position + transform.forward * 1000f;

        m_MoveDirection = transform.forward.normalized;
        m_InvisibleTimer = 0f;
        m_Ready = value;
    }

    public Transform GetModel()
    {
        return m_Model;
    }

    public void RotateDirection(float angle, Vector3 start, Vector3 end)
    {
        m_SnapStartPoint = start;
        m_SnapEndPoint = end;
        // The turn is applied to the current direction, so calls add up; e.g. two 90° turns
        // reverse it.
        m_MoveDirection = Quaternion.Euler(0, angle, 0) * m_MoveDirection;
    }

    void Start()
    {
        m_Model = transform.Find("Player Model");
        m_Animator = m_Model.GetComponent<Animator>();
        m_RigidBody = GetComponent<Rigidbody>();

        m_Renderer = m_Model.transform.GetComponentInChildren<Renderer>();

        m_InvisibleTimer = 0f;

        InitFloorCheckers();
    }

    void FixedUpdate()
    {
        if (!m_Ready)
        {
            // When not ready, horizontal motion stops but vertical velocity is kept, so the runner
            // can still fall.
            m_RigidBody.velocity = new Vector3(0f, m_RigidBody.velocity.y, 0f);
            return;
        }

        UpdatePosition();
        UpdateAnimator();
        UpdateVisibility();
        UpdateJumping();
    }

    void LateUpdate()
    {
        // Runs even when not ready, so landing still clears the jump flags.
        m_Grounded = IsGrounded();

        if (!m_Ready)
        {
            return;
        }

        UpdateRotation();

        // custom snapping to path
        ProcessSnappingOnPath(m_SnapStartPoint, m_SnapEndPoint, m_RigidBody.position, true);
    }

    void Jump(Vector3 velocity)
    {
        m_RigidBody.velocity = velocity;
    }

    private void InitFloorCheckers()
    {
        Transform vHolder = transform.Find("FloorChecks");
        m_FloorCheckers = new Transform[vHolder.childCount];

        for (int i = 0; i < m_FloorCheckers.Length; i++)
        {
            m_FloorCheckers[i] = vHolder.GetChild(i);
        }
    }

    bool IsObstacleInFront()
    {
        //height = 1
        Ray vForwardRay = new Ray(transform.position + new Vector3(0, 1, 0), transform.forward);
        RaycastHit hit;

        // Looks 2.75 m ahead from 1 m above the pivot; only Platform or Enemy hits count as
        // obstacles.
        if (Physics.Raycast(vForwardRay, out hit, 2.75f))
        {
            if (hit.collider.CompareTag("Platform") || hit.collider.CompareTag("Enemy"))
            {
                return true;
            }
        }

        return false;
    }

    bool IsHoleInFront()
    {
        //height = 1
        //forward 1m

        Ray vForwardRay = new Ray(transform.position + new Vector3(0, 1, 0) + transform.forward * 1f, transform.up * -3f);
        RaycastHit hit;

        // Ray normalises its direction, so the -3 only points the cast downward; it reaches 30 m
        // from a point 1 m up and 1 m ahead.
        if (Physics.Raycast(vForwardRay, out hit, 30))
        {
            // A solid collider, or a Platform or Enemy trigger, below means footing; a miss or any
            // other trigger counts as a hole.
            if (hit.collider.isTrigger == false || hit.collider.CompareTag("Platform") || hit.collider.CompareTag("Enemy"))
            {
                return false;
            }
        }

        return true;
    }

    bool IsGrounded()
    {
        bool vGrounded = false;

        // Each ray reaches half the collider's height plus 0.3 m; e.g. a 2 m tall collider gives
        // 1.3 m.
        float vColliderHalf = GetComponent<Collider>().bounds.extents.y;

        foreach (Transform checker in m_FloorCheckers)
        {
            RaycastHit vHit;

            if (Physics.Raycast(checker.position, Vector3.down, out vHit, vColliderHalf + 0.3f))
            {
                Collider vCollider = vHit.transform.GetComponent<Collider>();

                if (vCollider != null)
                {
                    if (vCollider.isTrigger == false || vHit.collider.CompareTag("Platform"))
                    {
                        m_FirstJump = false;
                        m_SecondJump = false;
                        vGrounded = true;

                        // When several checkers hit, the last one checked decides m_FullGrounded.
                        m_FullGrounded = Vector3.Angle(vHit.normal, Vector3.up) < 18f;
                    }
                }
            }
        }

        return vGrounded;
    }

    private void UpdatePosition()
    {
        //we need to clear X velocity
        Vector3 velocity = Vector3.zero;

        float speedPercent = GetSpeed();
        if (speedPercent != 0)
        {
            // The step length scales the result: at a 1/60 s physics step the speed is 540/60 = 9
            // units/s, at 0.02 s it is 10.8.
            velocity = m_MoveDirection * Time.fixedDeltaTime * speedPercent;
        }

        // Vertical velocity is left to gravity and jumps; only horizontal motion is overwritten.
        velocity.y = m_RigidBody.velocity.y;

        m_RigidBody.velocity = velocity;
    }

    private void UpdateJumping()
    {
        bool vObstacleInFront = (IsObstacleInFront() || IsHoleInFront());

        if (vObstacleInFront)
        {
            if (m_FirstJump == false)
            {
                m_FirstJump = true;

                // The first jump fires on the first frame an obstacle or hole is detected.
                Jump(new Vector3(0, 25f, 0f));
            }

            if (m_FirstJump && m_SecondJump == false)
            {
                // The second jump waits until the first has begun to fall while the hazard is
                // still ahead; in the frame of the first jump the velocity is +25, so both never
                // fire together.
                if (m_RigidBody.velocity.y < 0)
                {
                    m_SecondJump = true;

                    Jump(new Vector3(0, 25f, 0f));
                }
            }
        }
    }

    private float GetSpeed()
    {
        return 9f * 60f * m_Speed;
    }

    private void UpdateRotation()
    {
        // The position terms cancel, so this looks along m_MoveDirection; turning is capped at
        // 180° per second.
        Quaternion vTarget = Quaternion.LookRotation(transform.position + m_MoveDirection - transform.position);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, vTarget, 180 * Time.deltaTime);
    }

    private void UpdateAnimator()
    {
        m_Animator.SetBool("FullGrounded", m_FullGrounded);
        m_Animator.SetBool("Grounded", m_Grounded);
        m_Animator.SetFloat("YVelocity", m_RigidBody.velocity.y);
        // DistanceToTarget receives the full speed, vertical motion included.
        m_Animator.SetFloat("DistanceToTarget", m_RigidBody.velocity.magnitude);

        m_Animator.SetFloat("MoveSpeed", 1f);
    }

    private void UpdateVisibility()
    {
        if (!m_Renderer.isVisible)
        {
            m_InvisibleTimer += Time.deltaTime;
        }

        // The timer grows only while unseen and is not cleared when seen again, so short
        // off-screen spells add up.
        if (m_InvisibleTimer > m_InvisibleTime)
        {
            m_InvisibleTimer = 0f;

            m_MoveDirection = new Vector3(0, 0, 1);
            m_RigidBody.velocity = Vector3.zero;
            transform.localRotation = Quaternion.Euler(0, 0, 0);

            m_FirstJump = false;
            m_Speed = 1f;
            m_SecondJump = false;
            m_Ready = false;

            // After this the runner stays idle until SetReady(true) is called on it again.
            gameObject.SetActive(false);
        }
    }

    private void ProcessSnappingOnPath(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp)
    {
        Vector3 AP = P - A;       //Vector from A to P   
        Vector3 AB = B - A;       //Vector from A to B  

        // Only X and Z are used, so height never affects the snap; distance is a fraction along
        // AB.
        float magnitudeAB = AB.x * AB.x + AB.z * AB.z;     //Magnitude of AB vector (it's length squared)     
        float ABAPproduct = AP.x * AB.x + AP.z * AB.z;    //The DOT product of a_to_p and a_to_b     
        float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  

        if (segmentClamp)
        {
            // Clamping keeps the point on the segment, e.g. a P behind A snaps to A and one past B
            // snaps to B.
            if (distance < 0)     //Check if P projection is over vectorAB     
            {
                distance = 0;
            }
            else if (distance > 1)
            {
                distance = 1;
            }
        }

        Vector3 projectedPoint = A + AB * distance;

        float distanceXZ = Vector3.Distance(new Vector3(P.x, 0f, P.z), new Vector3(projectedPoint.x, 0f, projectedPoint.z));

        // Drifts under 0.1 m are left alone; larger ones move the body onto the line while keeping
        // its height.
        if (distanceXZ > 0.1f)
        {
            m_RigidBody.position = new Vector3(projectedPoint.x, m_RigidBody.position.y, projectedPoint.z);
        }
    }
}
