/*
 * Moves a particle in two phases. For 0.4 seconds, or for as long as it has no target, it drifts
 * along its burst velocity with drag. Then it homes from where it stands to the target over 0.6
 * seconds, easing in and keeping its own z. On arrival it clears the target and velocity and
 * raises OnTargetReached, so it rests until SetExplosion and SetTarget are called again.
 */
using System;
using UnityEngine;

public class ExplosionParticle : MonoBehaviour
{
    private const float EXPLOSION_TIME = 0.4f;
    private const float HOMING_TIME = 0.6f;
    private const float DRAG = 6f;

    public event Action<ExplosionParticle> OnTargetReached;

    private Transform target;
    private Vector3 velocity;
    private float explosionTime;
    private bool isHoming;
    private float homingTime;
    private Vector3 homingStart;

    public void SetExplosion(Vector3 direction, float force)
    {
        velocity = direction.normalized * force;
        explosionTime = 0f;
        isHoming = false;
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        isHoming = false;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        explosionTime += deltaTime;

        if (target == null || explosionTime < EXPLOSION_TIME)
        {
            transform.position += velocity * deltaTime;
            // Drag scales speed by 1 / (1 + 6 dt): at 60 frames per second about 0.909 per frame.
            velocity *= 1f / (1f + DRAG * deltaTime);
            return;
        }

        if (!isHoming)
        {
            isHoming = true;
            homingTime = 0f;
            homingStart = transform.position;
        }

        homingTime += deltaTime;
        float t = Mathf.Clamp01(homingTime / HOMING_TIME);
        Vector3 end = target.position;
        end.z = homingStart.z;
        // t squared eases in: at half the homing time the particle has covered a quarter of the
        // way.
        transform.position = Vector3.Lerp(homingStart, end, t * t);

        if (t >= 1f)
        {
            // With the target cleared and velocity zero, later updates leave the particle where it
            // landed.
            target = null;
            isHoming = false;
            velocity = Vector3.zero;

            if (OnTargetReached != null)
            {
                OnTargetReached(this);
            }
        }
    }
}
