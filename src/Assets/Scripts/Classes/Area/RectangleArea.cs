/*
 * Defines a width-by-height rectangle centred on the transform in the plane given by view. It
 * provides random point picking, a containment test through Bounds, and an editor outline.
 */
using UnityEngine;

public class RectangleArea : Area 
{
    public View2D view;
    public float width = 1f;
    public float height = 1f;

    public override Vector3 GetRandomPosition()
    {
        Vector2 pos = new Vector2(Random.Range(-width / 2, width / 2), Random.Range(-height / 2, height / 2));

        return transform.position + pos.ToVector3(view);
    }

    public override bool IsPointInsideArea(Vector3 point)
    {
        Vector3 size = new Vector2(width, height).ToVector3(view);
        // Padding every axis by a tiny amount gives the box some thickness, so points on the
        // rectangle's plane and edges still pass Contains despite float error.
        size.x += 0.000001f;
        size.y += 0.000001f;
        size.z += 0.000001f;
        return new Bounds(transform.position, size).Contains(point);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position, new Vector2(width, height).ToVector3(view));
    }
}
