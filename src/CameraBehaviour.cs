/*
 * Follows the player with a fixed offset and an optional random shake, both applied in
 * FixedUpdate. It derives from RythmObject and keeps the rhythm hooks through the OnStart and
 * OnUpdate overrides. The first instance to wake becomes the static _instance.
 */
using UnityEngine;

public class CameraBehaviour : RythmObject
{
    public static CameraBehaviour _instance;

    public Transform _player;
    public Vector3 _offset;

    private float _shakeDuration; //duration of the effect in seconds
    private float _shakeIntensity; //value of movement in units

    private Vector2 _velocity;
    public float _smoothTimeX;
    public float _smoothTimeY;

    public float _followSpeed = 10f;

    private void Awake()
    {
        // Later instances leave the first one registered.
        if (_instance == null) _instance = this;
    }

    public override void OnStart()
    {
        base.OnStart();
        // The camera keeps its start offset from the player.
        _offset = transform.position - _player.position;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    private void LateUpdate()
    {
    }

    private void FixedUpdate()
    {
        ShakeUpdate();
        // Moves a fixed fraction of the remaining distance each physics step. With the default 10
        // and a 0.02 s step, that is 20% per step.
        transform.position = Vector3.Lerp(transform.position, _player.position + _offset, _followSpeed * Time.fixedDeltaTime);
    }

    public void Shake(float intensity, float duration)
    {
        _shakeDuration = duration;
        _shakeIntensity = intensity;
    }

    void ShakeUpdate()
    {
        if (_shakeDuration >= 0)
        {
            // Adds a random offset inside a circle of radius _shakeIntensity each step until
            // _shakeDuration runs out; the follow lerp then pulls the camera back.
            Vector2 _shakeVector = Random.insideUnitCircle * _shakeIntensity;
            transform.position = new Vector3(transform.position.x + _shakeVector.x,
                                            transform.position.y + _shakeVector.y,
                                            transform.position.z);

            _shakeDuration -= Time.deltaTime;
        }
    }
    public override void OnAboveSampleValueReached()
    {
     
    }
}
