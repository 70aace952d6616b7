/*
 * Holds an ordered list of points and measures the polyline through them. Subclasses hook startup
 * through OnStart, which Start calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineEditor : MonoBehaviour
{
    public List<Transform> _points;

    void Start()
    {
        OnStart();
    }

    public virtual void OnStart()
    {

    }

    public float DistanceBetweenPoint(int id)
    {
        // id must be at least 1, since it measures from point id - 1 to point id.
        return Vector3.Distance(_points[id - 1].position, _points[id].position);
    }

    public float Lenght()
    {
        float lenght = 0;
        for (int i = 1; i < _points.Count; i++)
        {
            lenght += DistanceBetweenPoint(i);
        }
        return lenght;
    }
}
