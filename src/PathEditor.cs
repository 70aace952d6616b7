/*
 * A LineEditor subclass that adds only an empty trigger handler.
 */
using UnityEngine;

public class PathEditor : LineEditor
{
    public override void OnStart()
    {
        base.OnStart();

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        
    }
}
