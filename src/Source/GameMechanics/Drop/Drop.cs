/*
 * Base for tappable drops, driven by a three-state machine: enabling makes it Active and registers
 * it with DropsManager, PickUp moves Active to PickUp, and PickUpImmediate moves Active or PickUp
 * to Inactive; disabling unregisters it. Subclasses build on the true/false results of these calls
 * so each drop is collected only once.
 */
using DG.Tweening;
using UnityEngine;

public class Drop : MonoBehaviour
{
    public enum State
    {
        Active,
        PickUp,
        Inactive
    }

    public Collider2D thisCollider;
    public Transform thisTransform;

    /// <summary>
    /// Seconds spent Active since the last enable.
    /// </summary>
    private float time;
    public float autoPickupTime = 3;

    protected State currentState = State.Inactive;

    virtual protected void Awake()
    {

    }

    virtual protected void OnEnable()
    {
        time = 0f;
        currentState = State.Active;
        thisCollider.enabled = true;

        MonoSingleton<DropsManager>.Instance.AddDrop(this);
    }

    virtual protected void OnDisable()
    {
        currentState = State.Inactive;
        thisCollider.enabled = false;

        // Unregistering is skipped when no DropsManager instance is ready.
        if (MonoSingleton<DropsManager>.isInstanceReady)
        {
            MonoSingleton<DropsManager>.Instance.RemoveDrop(this);
        }
    }

    virtual protected void Update()
    {
        switch (currentState)
        {
            case State.Active:
                Update_Active();
                break;

            case State.Inactive:
                Update_Inactive();
                break;

            case State.PickUp:
                Update_PickUp();
                break;
        }
    }

    virtual protected void Update_Active()
    {
        // A value of 0 or less turns auto pickup off. With the default 3, PickUp fires on the
        // first frame where time has reached 3 s, aimed one unit below the drop; the state change
        // then stops repeats.
        if (autoPickupTime > 0f)
        {
            if (time >= autoPickupTime)
            {
                PickUp(thisTransform.position - Vector3.up);
            }

            time += Time.deltaTime;
        }
    }

    virtual protected void Update_Inactive()
    {

    }

    virtual protected void Update_PickUp()
    {

    }

    virtual public bool PickUp(Vector3 tapPosition)
    {
        if (currentState == State.Active)
        {
            // Stops any tween on the transform so it does not keep moving the drop during pickup.
            DOTween.Kill(thisTransform);

            currentState = State.PickUp;
            thisCollider.enabled = false;

            return true;
        }

        return false;
    }

    virtual public bool PickUpImmediate()
    {
        // Returns false once Inactive, which keeps repeat calls from collecting twice.
        if (currentState == State.Active ||
            currentState == State.PickUp)
        {
            currentState = State.Inactive;
            thisCollider.enabled = false;

            return true;
        }

        return false;
    }

    virtual public void Kill()
    {

    }
}
