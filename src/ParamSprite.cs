/*
 * Sets the object's y scale each frame from one AudioPeer band, keeping x and z.
 */
using UnityEngine;

public class ParamSprite : MonoBehaviour
{
    public int band;
    public float startscale;
    public float scaleMultiplier;
    public float maxScale;


    public bool useBuffer;

    public AudioPeer _audiopeer;
    Material material;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (useBuffer)
        {
            // Only the buffered path is clamped: the band times scaleMultiplier is limited to
            // 0..maxScale before startscale is added, so y never exceeds maxScale plus startscale.
            transform.localScale = new Vector3(transform.localScale.x, Mathf.Clamp((_audiopeer.bandBuffer[band] * scaleMultiplier),0,maxScale) + startscale, transform.localScale.z);
        }
        if (!useBuffer)
        {
            transform.localScale = new Vector3(transform.localScale.x, _audiopeer.freqBand[band] * scaleMultiplier + startscale, transform.localScale.z);
        }
    }
}
