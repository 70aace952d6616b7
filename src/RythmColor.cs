using UnityEngine;

public class RythmColor : MonoBehaviour
{
    public int band;
    public bool useBuffer;

    public AudioPeer _audiopeer;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
