/*
 * Copies the LineRenderer's positions into the EdgeCollider2D so the collider follows the drawn
 * line, dropping each point's z. It copies once, one frame after Awake, and again every frame
 * while _update is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
[RequireComponent(typeof(EdgeCollider2D))]
public class LineCollider : MonoBehaviour
{
    EdgeCollider2D edgeCollider2D;
    LineRenderer lineRenderer;
    public bool _update;
    public Vector2[] points;
    // Start is called before the first frame update
    void Awake()
    {
        edgeCollider2D = GetComponent<EdgeCollider2D>();
        lineRenderer = GetComponent<LineRenderer>();
        StartCoroutine(StartPoints());
    }

    // Update is called once per frame
    void Update()
    {
        if(_update)
        UpdatePoints();
    }

    public IEnumerator StartPoints()
    {
        // Copying is delayed by one frame, so positions set during the first frame are included.
        yield return null;
        UpdatePoints();
    }

    void UpdatePoints()
    {
        Vector3[] part = new Vector3[lineRenderer.positionCount];

        lineRenderer.GetPositions(part);

        points = new Vector2[part.Length];
        for (int i = 0; i < part.Length; i++)
        {
            points[i] = part[i];
        }

        edgeCollider2D.points = points;
    }
}
