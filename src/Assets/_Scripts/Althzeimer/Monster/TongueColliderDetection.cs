/*
 * Sticks creatures to this object: when a "Creature"-tagged collider enters the trigger and its
 * AttackedByMonster call returns true, the creature is parented here, nudged sideways by a random
 * ±0.3 relative to its local position, and listed. ClearCreaturesOnTongue then makes each non-dead
 * one collide with the active monster, restores every parent and empties the list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TongueColliderDetection : MonoBehaviour
{
    Transform thisTransform;
    List<Creature> stuckCreatures = new List<Creature>();

    void Start()
    {
        thisTransform = transform;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Creature"))
        {
            Creature creature = col.GetComponent<Creature>();
            if(creature != null && creature.AttackedByMonster())
            {
                creature.ChangeParent(thisTransform);
                creature.Transform.DOLocalMoveX(Random.Range(-0.3f, 0.3f), 0.1f).SetRelative();
                stuckCreatures.Add(creature);
            }
        }
    }

    public void ClearCreaturesOnTongue()
    {
        foreach(Creature creature in stuckCreatures)
        {
            if(creature.currentState != Creature.State.Dead)
            {
                creature.CollideWithMonster(MonsterSystem.Instance.ActiveMonster);
            }
            
            creature.ResetParent();
        }

        stuckCreatures.Clear();
    }
}
