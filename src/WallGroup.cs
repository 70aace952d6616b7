/*
 * Starts or resets a list of TweenMovement walls together. Reset first copies the group's _resetID
 * onto each wall so every wall checks against it. Fill collects the walls from this object's
 * children.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallGroup : MonoBehaviour
{
    public List<TweenMovement> _walls;

    public int _resetID;

    public void StartMovement()
    {
        for (int i = 0; i < _walls.Count; i++)
        {
            _walls[i].StartMovement(); 
        }
      
    }

    public void Reset()
    {
        for (int i = 0; i < _walls.Count; i++)
        {
            _walls[i]._resetID = _resetID;
            _walls[i].Reset();
        }
    }

    [ContextMenu("Fill")]
    public void Fill()
    {
        _walls = new List<TweenMovement>(GetComponentsInChildren<TweenMovement>());
    }
}
