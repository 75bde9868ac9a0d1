/*
 * A square area of side size, laid out in the plane chosen by view, that picks random points and
 * tests containment around its transform position.
 */
using UnityEngine;

public class SquareArea : Area 
{
    public View2D view;
    public float size = 1f;

    public override Vector3 GetRandomPosition()
    {
        Vector2 pos = RandomEx.insideUnitSquare * size / 2.0f;

        return transform.position + pos.ToVector3(view);
    }

    public override bool IsPointInsideArea(Vector3 point)
    {
        Vector3 boundsSize = new Vector2(size, size).ToVector3(view);
        // Padding each axis slightly lets points lying on the edge still count as inside.
        boundsSize.x += 0.000001f;
        boundsSize.y += 0.000001f;
        boundsSize.z += 0.000001f;
        return new Bounds(transform.position, boundsSize).Contains(point);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position, new Vector2(size, size).ToVector3(view));
    }
}
