/*
 * Drifts a text label upward at floatSpeed units per second; on each enable it restores full
 * opacity, then after 0.3 s fades out over 0.2 s and deactivates itself.
 */
using UnityEngine;
using DG.Tweening;

public class FloatingText : MonoBehaviour
{
    public Transform thisTransform;
    public tk2dTextMesh textMesh;

    public float floatSpeed = 1;

    private void Update()
    {
        thisTransform.Translate(Vector3.up * floatSpeed * Time.deltaTime);
    }

    private void OnEnable()
    {
        textMesh.SetAlpha(1);

        DOTween.ToAlpha(() => textMesh.color, x => textMesh.color = x, 0f, 0.2f).OnComplete(() =>
        {
            gameObject.SetActive(false);

        }).SetDelay(0.3f).SetRecyclable(true);

    }
}
