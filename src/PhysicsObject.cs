/*
 * A kinematic 2D character controller. Each FixedUpdate adds gravity to the velocity, takes the
 * horizontal speed from targetVelocity (set by ComputeVelocity in Update), then moves the body
 * along the ground and vertically. Movement casts the body's colliders along the move and stops
 * at the nearest solid hit; a hit whose normal points up grounds the body.
 */
using UnityEngine;

public class PhysicsObject : MonoBehaviour
{
    public float minGroundNormalY = .65f;
    public float gravityModifier = 1f;

    protected Vector2 targetVelocity;
    protected bool grounded;
    protected Vector2 groundNormal = Vector2.up;
    protected Rigidbody2D rb2d;
    protected Vector2 velocity;
    protected ContactFilter2D contactFilter;
    protected RaycastHit2D[] hitBuffer = new RaycastHit2D[16];

    protected const float minMoveDistance = 0.001f;
    protected const float shellRadius = 0.01f;

    protected virtual void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        contactFilter.useTriggers = false;
        contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
        contactFilter.useLayerMask = true;
    }

    protected virtual void Update()
    {
        targetVelocity = Vector2.zero;
        ComputeVelocity();
    }

    protected virtual void ComputeVelocity()
    {
    }

    protected virtual void FixedUpdate()
    {
        velocity += gravityModifier * Physics2D.gravity * Time.deltaTime;
        velocity.x = targetVelocity.x;

        grounded = false;

        Vector2 deltaPosition = velocity * Time.deltaTime;
        Vector2 moveAlongGround = new Vector2(groundNormal.y, -groundNormal.x);

        Movement(moveAlongGround * deltaPosition.x, false);
        Movement(Vector2.up * deltaPosition.y, true);
    }

    protected virtual void Movement(Vector2 move, bool yMovement)
    {
        float distance = move.magnitude;

        if (distance > minMoveDistance)
        {
            distance = DetermineCollisionDistance(move, yMovement, distance);
        }

        rb2d.position = rb2d.position + move.normalized * distance;
    }

    /// <summary>
    /// How far the body can go along move (at most distance) before it touches a solid collider.
    /// Hits from below ground the body; the velocity loses its part into every surface hit.
    /// </summary>
    protected float DetermineCollisionDistance(Vector2 move, bool yMovement, float distance)
    {
        int count = rb2d.Cast(move, contactFilter, hitBuffer, distance + shellRadius);

        for (int i = 0; i < count; i++)
        {
            Vector2 currentNormal = hitBuffer[i].normal;
            if (currentNormal.y > minGroundNormalY)
            {
                grounded = true;
                if (yMovement)
                {
                    groundNormal = currentNormal;
                    currentNormal.x = 0;
                }
            }

            float projection = Vector2.Dot(velocity, currentNormal);
            if (projection < 0)
            {
                velocity = velocity - projection * currentNormal;
            }

            float modifiedDistance = hitBuffer[i].distance - shellRadius;
            distance = modifiedDistance < distance ? modifiedDistance : distance;
        }

        return distance;
    }
}
