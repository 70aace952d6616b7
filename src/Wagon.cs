/*
 * Runs wagons around a closed loop of spawned points on a fixed rhythm. Start builds _pointCount
 * points: a top row going right, then a bottom row one unit lower coming back. It then clones the
 * wagon and calls Move every _time/(_pointCount/2) seconds. Each Move tweens every wagon to its
 * next point, pulses its scale, flips it at the row ends and advances its index with wraparound.
 * When a wagon carries the player, Move also briefly locks non-player input, schedules the music
 * change at the last top point and opens the wagon at the first bottom point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class Wagon : MonoBehaviour
{
    public float _distance;
    public int _pointCount;

   /// <summary>
   /// The Range attribute limits the inspector to one or two wagons, and GenerateWagons places
   /// every extra wagon at the first bottom point.
   /// </summary>
   [Range(1,2)] public int _wagonCount;
    public float _time = 7.742f;
    public float _activationDelay;
    private float _dividedTime;

    public int[] _indexes;

    private Vector3 _startSize;

    private WagonPhysics[] _pPhysics;

    private bool _inMovement;

    

    public GameObject _wagon;
    public GameObject[] _wagons;

    public GameObject _point;

    public GameObject[] _points;

    
    public List<AudioSource> _toEnable;
    public List<AudioSource> _toDisable;
    public float _musicActivationDuration;
    public MusicActivationEvent MusicOnEnd;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Vector3 _position = Vector3.zero;
        // The gizmo draws the same two-row layout that GeneratePoints builds, so the loop can be
        // sized in the editor before play.
        for (int i = 0; i < _pointCount/2; i++)
        {
            Gizmos.DrawWireSphere(transform.position + _position, 0.5f);
            if(i< _pointCount/2 - 1)
            _position.x += _distance / _pointCount;
        }

        _position.y -= 1;

        for (int i = 0; i < _pointCount/2; i++)
        {
            Gizmos.DrawWireSphere(transform.position + _position, 0.5f);
            _position.x -= _distance / _pointCount;
        }

      
    }


    // Start is called before the first frame update
    void Start()
    {
        _pPhysics = new WagonPhysics[_wagonCount];
        _indexes = new int[_wagonCount];
        GeneratePoints();
        GenerateWagons();

        for (int i = 0; i < _wagons.Length; i++)
        {
            _pPhysics[i] = _wagons[i].GetComponent<WagonPhysics>();
        }
        _startSize = transform.localScale;
        // This is integer division. With _time 7.742 and _pointCount 8, each step is 7.742/4 ≈
        // 1.94 s, so one row takes _time and a full loop takes twice that.
        _dividedTime = _time / (_pointCount / 2);
        InvokeRepeating("Move", _dividedTime, _dividedTime);
    }

    private void Move()
    {
        _inMovement = true;
        for (int i = 0; i < _wagons.Length; i++)
        {
            // _indexes[i] is the point the wagon heads to on this call. It is advanced only after
            // the checks below, so those checks refer to this destination.
            _wagons[i].transform.DOMove(_points[_indexes[i]].transform.position, 0.2f).SetUpdate(UpdateType.Fixed).Play();

            var gO = _wagons[i];

            // gO is declared inside the loop, so each OnComplete closure scales back its own wagon
            // rather than reading i later.
            gO.transform.DOScale(new Vector3(0.5f,0.5f,0.5f),0.05f).SetUpdate(UpdateType.Fixed).Play().OnComplete(()=> { gO.transform.DOScale(new Vector3(1, 1, 1), 0.05f).SetUpdate(UpdateType.Fixed).Play(); });
            if (_pPhysics[i]._playerDetected)
            {
                CharacterController.instance._nonPlayerRelatedInputLock = 0.1f;

                
            }
            if (_indexes[i] == _pointCount / 2 - 1 && _pPhysics[i]._playerDetected)
            {
                    // Delayed by _activationDelay; it fires when a wagon carrying the player heads
                    // to the last top point.
                    Invoke("MusicActivation",_activationDelay);
                
            }
            if (_indexes[i] == _pointCount / 2 || _indexes[i] == 0)
            {
                // Heading to the first bottom point or the first top point turns the wagon 180°
                // about z so it faces its new direction of travel.
                _wagons[i].transform.DORotate(new Vector3(0,0,_wagons[i].transform.eulerAngles.z - 180), 0.1f, RotateMode.FastBeyond360).Play();
                if (_indexes[i] == _pointCount / 2 && _pPhysics[i]._playerDetected)
                {
                    _pPhysics[i].Invoke("Open", 0.2f);
                }
            }

            _indexes[i] += 1;
            // Wraps so the wagon keeps circling the loop: with 8 points, index 7 is followed by 0.
            if(_indexes[i] == _pointCount)
            {
                _indexes[i] = 0;
            }
        }
    }

    private void MusicActivation()
    {
        MusicOnEnd.Invoke(_toEnable, _toDisable, _musicActivationDuration);
    }

    private void GeneratePoints()
    {
        _points = new GameObject[_pointCount];

        Vector3 _position = Vector3.zero;
        for (int i = 0; i < _pointCount; i++)
        {
            GameObject newPoint = Instantiate(_point,transform.position + _position,transform.rotation,transform);
            _points[i] = newPoint;

            if (i < _pointCount / 2 - 1)
                _position.x += _distance / _pointCount;
            else if (i == _pointCount / 2 -1)
            {
                _position.y -= 1;
            }
            else
                _position.x -= _distance / _pointCount;
        }
        
    }

    private void GenerateWagons()
    {
        _wagons = new GameObject[_wagonCount];

        
        _wagons[0] = _wagon;
        // The original wagon starts by heading to point 1. Clones spawn at the first bottom point
        // and head to index _pointCount/2 + i.
        _indexes[0] = 1;
        for (int i = 1; i < _wagonCount; i++)
        {
            Quaternion rot = Quaternion.Euler(0, 0, 0);
            // With _wagonCount at 2, 2/2 = 1, so the single clone is rotated 180° to match the
            // returning bottom row.
            if(i >= _wagonCount / 2)
            {
                rot = Quaternion.Euler(0, 0, 180);
            }
            GameObject newWagon = Instantiate(_wagon, _points[_pointCount / 2].transform.position, rot);

            _wagons[i] = newWagon;
            _indexes[i] = Mathf.Clamp(_pointCount/2 + i,0,_pointCount);

        }
    }
}
