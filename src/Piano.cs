/*
 * Builds _keyCount keys spread over _distance in OnStart. On each above-threshold sample from the
 * rhythm base class, it sinks and fades the next key and disables its collider. _keyIndex points
 * at the next key to remove and indexes both _keys and _sequences. Reset restores all keys and
 * fades out the audio sources.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Piano : RythmObject
{
    public int _keyCount;
    public GameObject[] _keys;
    Sequence[] _sequences;

    public int _keyIndex;

    public GameObject _pianoKey;

    public float _distance = 10;
    public float _keyYScale = 1;

    public List<AudioSource> _linkedSources;

    /// <summary>
    /// Draws the outline of the keyboard area, _distance wide and _keyYScale tall, in the scene
    /// view.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, _keyYScale, 0));

        Gizmos.DrawLine(transform.position, transform.position + new Vector3(_distance, 0, 0));
        Gizmos.DrawLine(transform.position + new Vector3(_distance, 0, 0), transform.position + new Vector3(_distance, _keyYScale, 0));

        Gizmos.DrawLine(transform.position + new Vector3(0, _keyYScale, 0), transform.position + new Vector3(_distance, _keyYScale, 0));
    }

    public override void OnStart()
    {
        base.OnStart();

        _keys = new GameObject[_keyCount];
        _sequences = new Sequence[_keyCount];
        GenerateKeys();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnAboveSampleValueReached()
    {
        // Once every key is gone, further beats do nothing.
        if (_keyIndex < _keys.Length)
        {
            DisableKey();
        }
    }

    void GenerateKeys()
    {
        Vector3 distance = Vector3.zero;
        for (int i = 0; i < _keyCount; i++)
        {
            GameObject key = Instantiate(_pianoKey, transform.position + distance, transform.rotation, transform);
            // Each key is _distance / _keyCount wide and placed edge to edge. For example,
            // _distance 10 with 4 keys gives width 2.5 at x offsets 0, 2.5, 5 and 7.5.
            key.transform.localScale = new Vector3(_distance / _keyCount, _keyYScale, 1);
            distance.x += _distance / _keyCount;
            _keys[i] = key;
        }
    }

    void DisableKey()
    {
        Transform key = _keys[_keyIndex].transform;
        LineRenderer _renderer = key.GetComponent<LineRenderer>();
        Color color = _renderer.material.GetColor("_TintColor");
        // The collider is turned off at once, before the sink animation, so the key stops being
        // solid immediately.
        key.GetComponent<Collider2D>().enabled = false;

        // The sequence moves the key one unit down over one second, then fades the _TintColor
        // alpha to 0 over another second. It is stored so Reset can kill it.
        _sequences[_keyIndex] = DOTween.Sequence()
            .Append(key.DOMoveY(key.position.y - 1, 1, false))
            .Append(_renderer.material.DOColor(new Color(color.r, color.g, color.b, 0), "_TintColor", 1));

        _sequences[_keyIndex].Play();
        if (_keyIndex < _keys.Length)
        {
            _keyIndex++;
        }
    }

    void EnableKey()
    {
        Transform key = _keys[_keyIndex].transform;
        key.gameObject.SetActive(true);
        LineRenderer _renderer = key.GetComponent<LineRenderer>();
        Color color = _renderer.material.GetColor("_TintColor");

        _sequences[_keyIndex] = DOTween.Sequence()
            .Append(key.DOMoveY(0, 1, false).Play()).Append(_renderer.material.DOColor(new Color(color.r, color.g, color.b, 1), "_TintColor", 1).
            Play().OnComplete(() =>
            {
                key.GetComponent<Collider2D>().enabled = true;
            }));

        if (_keyIndex > 0)
        {
            _keyIndex--;
        }

    }

    public void Reset()
    {
        for (int i = 0; i < _keys.Length; i++)
        {
            _keyIndex = 0;
            // Killing the stored tween stops any sink or fade still running before the position
            // and color are restored.
            _sequences[i].Kill(false);
            _keys[i].SetActive(true);
            Vector3 position = _keys[i].transform.localPosition;
            _keys[i].transform.localPosition = new Vector3(position.x, 0, position.z);
            LineRenderer _renderer = _keys[i].GetComponent<LineRenderer>();
            Color color = _renderer.material.GetColor("_TintColor");
            color = new Color(color.r, color.g, color.b, 1);
            _renderer.material.SetColor("_TintColor", color);
            _keys[i].GetComponent<Collider2D>().enabled = true;

        }
        
        // Fades the AudioPeer's source to silence over one second, then stops it and rewinds it to
        // the start. The linked sources below get the same treatment.
        DOTween.To(() => _audiopeer.audiosource.volume, x => _audiopeer.audiosource.volume = x, 0, 1).Play().OnComplete(() =>
        {
            _audiopeer.audiosource.Stop();
            _audiopeer.audiosource.time = 0;
        });

        foreach (AudioSource aS in _linkedSources)
        {
            DOTween.To(() => aS.volume, x => aS.volume = x, 0, 1).Play().OnComplete(() =>
            {
                aS.Stop();
                aS.time = 0;
            });
        }
    }
}
