/*
 * Drives the line material's emission color from one band of the AudioPeer's analysis, using
 * buffered or raw values as chosen by useBuffer.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ParamLine : MonoBehaviour
{
    LineRenderer lineRenderer;

    public int band;
    public Color _color = new Color(1, 1, 1, 0);
    public Vector2 _remap = new Vector2(0, 1);

    public bool useBuffer;
    public float colorLerpSpeed;
    public float _emissionMultiplier;
    public AudioPeer _audiopeer;
    Material material;

    // Start is called before the first frame update
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {

        float sample;

        if (useBuffer)
        {
            sample = _audiopeer.audioBandBuffer[band];
        }
        else
        {
            sample = _audiopeer.audioBand[band];
        }

        // Maps a sample of 0 to 1 onto _remap.x to _remap.y, with the low end dropping to 0
        // outside a game. For example, with _remap (0.2, 1) and sample 0, the value is 0.2 in game
        // and 0 otherwise.
        float emitValue = Mathf.Lerp(GameManager._instance._inGame ? _remap.x : 0, _remap.y, sample);

        Color actualColor = _color * new Color(emitValue, emitValue, emitValue) * _emissionMultiplier;
        // Lerping from the current emission by deltaTime times colorLerpSpeed eases the color
        // toward the target instead of jumping.
        lineRenderer.material.SetColor("_EmissionColor", Color.Lerp(lineRenderer.material.GetColor("_EmissionColor"), actualColor, Time.deltaTime * colorLerpSpeed));

    }
}
