/*
 * Defines a circular area centred on the transform and lying in the axis plane chosen by view. It
 * picks uniform random points inside itself, tests whether a point lies within it, and draws its
 * outline in the editor.
 */
using UnityEngine;

public class CircleArea : Area
{
    public View2D view;
    public float radius = 1.0f;

    public override Vector3 GetRandomPosition()
    {
        Vector2 pos = Random.insideUnitCircle * radius;

        return transform.position + pos.ToVector3(view);
    }

    public override bool IsPointInsideArea(Vector3 point)
    {
        var pos = transform.position;
        // A point off the circle's plane is rejected before any 2D test, with only a tiny
        // tolerance; for XY, z must match the centre's z.
        if (view == View2D.XY && !(Mathf.Abs(pos.z - point.z) < 0.000001f)) return false;
        if (view == View2D.XZ && !(Mathf.Abs(pos.y - point.y) < 0.000001f)) return false;
        if (view == View2D.YZ && !(Mathf.Abs(pos.x - point.x) < 0.000001f)) return false;
        var point2D = point.ToVector2(view);
        var pos2D = pos.ToVector2(view);
        var dx = point2D.x - pos2D.x;
        var dy = point2D.y - pos2D.y;
        // Compares squared distance with squared radius, so no square root is needed; points
        // exactly on the rim count as inside.
        return dx * dx + dy * dy <= radius * radius;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        GizmosEx.DrawWireCircle(transform.position, radius, view.View2DToVector3Normal());
    }
}
