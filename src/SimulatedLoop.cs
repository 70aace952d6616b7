using UnityEngine;

public class SimulatedLoop : MonoBehaviour
{
    public AudioSource _source;

    public int _i;
    // Start is called before the first frame update
    void Start()
    {
        _source = GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        // Compares the play position with a point _i samples before the clip's end.
        if(_source.timeSamples >= _source.clip.samples - _i)
        {
            _source.timeSamples = 0;
        }
        print(_source.clip.samples);
    }
}
