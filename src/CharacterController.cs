/*
 * Runs a 2D platformer character: each Update reads input, samples ground and wall rays into short
 * per-frame history buffers, detects wall slides and super falls, counts down input-lock timers
 * and orients the body, while FixedUpdate moves the transform horizontally along the ground slope.
 * Jumps, wall jumps, rope jumps and external bumps act on the Rigidbody2D velocity, so horizontal
 * control and physics impulses stack. A jump pressed in the air is buffered for several frames and
 * fires only once the wall-slide check reports contact. Death either reloads the scene or
 * teleports to the GameManager respawn point, and Victory plays a scripted rise-and-slam sequence
 * with tweens before raising OnVictory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// The single MonoBehaviour here; Awake keeps the first instance in the static field and later
/// instances leave it unchanged.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class CharacterController : MonoBehaviour
{
    public static CharacterController instance;

    /// <summary>
    /// Side length of the square body in world units; every ray layout and FX offset is built from
    /// it, so 0.75 offsets are half of it.
    /// </summary>
    public const float CHARACTER_LENGHT = 1.5f;

    [Header("Movement")]
    public bool _locked;
    /// <summary>
    /// Horizontal speed in units per second, applied directly to the transform in Movement;
    /// _highSpeed replaces it while _acceleration is on and the character is not on a rope.
    /// </summary>
    public float _speed;
    public float _highSpeed = 34;
    public bool _acceleration;
    public float _accelerationTime = 2f;
    private float _actualAccelerationTime;


    [Header("WallSlide")]
    public bool _wallSliding;
    /// <summary>
    /// Rigidbody2D drag used while sliding down a wall, slowing the descent compared with the 1.5
    /// drag used elsewhere.
    /// </summary>
    public float _wallSlideFactor = 4;
    public int _wallSlideRaycastCount = 3;
    public float _wallSlideDistance = 1.25f;
    public LayerMask _wallSlideLayer;

    /// <summary>
    /// Counts down from _wallSlideCd after a wall jump; WallSlide ignores walls until it reaches
    /// zero, so the character can leave the wall it jumped from.
    /// </summary>
    public float _currentWallSlideCd;
    public float _wallSlideCd = 0.2f;

    public float _jumpForce;
    public float _wallJumpForce;
    /// <summary>
    /// Ring buffer of buffered air-jump presses; Start resizes it to 12 slots, SetWallJump(true)
    /// fills every slot and Update clears one slot per frame, so a press stays valid for about 12
    /// frames.
    /// </summary>
    public bool[] _wallJumpTolerance;
    public int _wallJumpToleranceIndex;

    /// <summary>
    /// TriggerJump refuses a ground jump when the absolute slope angle exceeds this many degrees.
    /// </summary>
    [Header("Jump")]
    public float _jumpAngleLimit = 70;


    /// <summary>
    /// Each lock below is a countdown in seconds, clamped to 0..10 in Update; while any is above
    /// zero Inputs forces _inputX to 0.
    /// </summary>
    [Header("InputLock")]
    public float _wallJumpInputLock;
    public float _superLandingInputLock;
    public float _wallSlideInputLock;
    /// <summary>
    /// Set from outside through ResetForce, for locks caused by objects rather than by the
    /// character's own moves.
    /// </summary>
    public float _nonPlayerRelatedInputLock;

    [Header("Specific")]
    public bool _superFall;
    /// <summary>
    /// Vertical speed at or below which Fall enters the super-fall state that ends in SuperLanding
    /// on touchdown.
    /// </summary>
    public float _superFallVelocity = -50;

    public bool _onRope;
    public float _onRopeJumpForce;
    public Swing _Rope;

    public bool _inWagon;

    [Header("Direction")]
    public bool _facingRight;
    /// <summary>
    /// While positive, gravity is switched off and input is zeroed; Update counts it down and
    /// clamps it to 0..2.
    /// </summary>
    public float _expulsionTime;
    /// <summary>
    /// +1 or -1, flipped together with _facingRight; sets the sign of wall-jump and rope-jump
    /// impulses, rotation tweens and trail offsets.
    /// </summary>
    public float _direction = 1;


    [Header("GroundCheck")]

    public bool[] _grounded;
    /// <summary>
    /// Slot of _grounded written by this frame's GroundCheck; Start resizes the buffer to 6 slots,
    /// so Grounded() stays true up to 6 frames after the last ray hit.
    /// </summary>
    public int _groundCheckIndex;
    public int _groundCheckRaycastCount = 3;
    public bool _lastGrounded;
    public LayerMask _groundCheckLayer;
    public float _groundCheckDistance = 1.25f;
    /// <summary>
    /// Smoothed horizontal input in -1..1, rebuilt every frame by Inputs and read by movement,
    /// flip, acceleration and trail logic.
    /// </summary>
    public float _inputX;

    private InputsManager _inputs;

    private float _startGravityScale;

    public float _wallSlideDrag = 10;
    public float _drag;

    /// <summary>
    /// Degrees between the ground normal and straight up, signed by the normal's x; flat ground
    /// gives 0, and Update resets it to 0 whenever airborne and not wall sliding.
    /// </summary>
    public float _slopeAngle;
    private float _wallAngle;
    private Vector3 _movementAngle;

    public bool _followPath;
    public Transform _cube;


    [Header("FX")]
    private bool _trailsUpdate;
    public ParticleSystem _trail;
    public ParticleSystem _wallSlideTrail;
    public ParticleSystem _highSpeedTrail;
    public ParticleSystem _superFallTrail;

    public GameObject _jumpFX;
    public GameObject _wallJumpTrail;
    public GameObject _wallJumpFX;
    public GameObject _accelerationFX;
    public GameObject _superLandingFX;
    public GameObject _deathFX;
    public GameObject _respawnFX;
    public GameObject _ropePickFX;
    public GameObject _victory1FX;
    public GameObject _victory2FX;

    private ParticleSystem.EmissionModule _trailEmission;
    private ParticleSystem.EmissionModule _wallSlideTrailEmission;
    private ParticleSystem.EmissionModule _highSpeedTrailEmission;
    private ParticleSystem.EmissionModule _superFallTrailEmission;

    /// <summary>
    /// Results of the most recent horizontal wall rays, kept for WallJump's flip decision and for
    /// positioning the wall-slide trail.
    /// </summary>
    private RaycastHit2D _wallOnLeft;
    private RaycastHit2D _wallOnRight;

    [HideInInspector]
    public Rigidbody2D _rb;
    [HideInInspector]
    public BoxCollider2D _collider;
    /// <summary>
    /// True while any buffered jump press remains in the ring buffer.
    /// </summary>
    public bool WallJumpTriggered { get {

            for(int i = 0; i < _wallJumpTolerance.Length; i++)
            {
                if (_wallJumpTolerance[i])
                {
                    return true;
                }
            }

            return false; } }


    public AudioPeer _audiopeer;
    public List<Transform> _playerSampleVizualizer;

    public UnityEvent OnDeath;
    public UnityEvent OnVictory;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }    
    }

    void Start()
    {
        // Start runs after every Awake, so the InputsManager singleton is expected to exist by
        // this point.
        _inputs = InputsManager._instance;

        _rb = GetComponent<Rigidbody2D>();
        _collider = GetComponent<BoxCollider2D>();

        _trailEmission = _trail.emission;

        _highSpeedTrailEmission = _highSpeedTrail.emission;
        _wallSlideTrailEmission = _wallSlideTrail.emission;
        _superFallTrailEmission = _superFallTrail.emission;

        _startGravityScale = _rb.gravityScale;
        _actualAccelerationTime = _accelerationTime;


        // Hands the shared audio analyser to every ParamSprite under each visualiser transform.
        foreach(Transform cube in _playerSampleVizualizer)
        {
            ParamSprite[] _samplers = cube.GetComponentsInChildren<ParamSprite>();

            for(int i = 0; i < _samplers.Length; i++)
            {
                _samplers[i]._audiopeer = _audiopeer;
            }
        }

        // The array sizes set here replace any inspector values and fix the grounded memory at 6
        // frames and the jump buffer at 12 frames.
        _grounded = new bool[6];
        _wallJumpTolerance = new bool[12];

        _trailsUpdate = true;
    }

    // Update is called once per frame
    void Update()
    {        
        Inputs();

        if (_trailsUpdate)
        {
            TrailsActivation();
        }

        GroundCheck();
        Acceleration();

        // Uses _wallSliding from the previous frame's WallSlide, because WallSlide runs later in
        // this method.
        if (WallJumpTriggered && _wallSliding)
        {
            WallJump();
        }

        // Both indices advance after the checks so the next GroundCheck writes a fresh slot;
        // clearing the newly reached jump slot is what ages out a buffered press.
        _groundCheckIndex++;
        if(_groundCheckIndex == _grounded.Length)
        {
            _groundCheckIndex = 0;
        }

        _wallJumpToleranceIndex++;
        if (_wallJumpToleranceIndex == _wallJumpTolerance.Length)
        {
            _wallJumpToleranceIndex = 0;
        }

        _wallJumpTolerance[_wallJumpToleranceIndex] = false;


        WallSlide();
        Fall();

        _expulsionTime = Mathf.Clamp(_expulsionTime - Time.deltaTime, 0, 2);
        _wallJumpInputLock = Mathf.Clamp(_wallJumpInputLock - Time.deltaTime, 0f, 10f);
        _superLandingInputLock = Mathf.Clamp(_superLandingInputLock - Time.deltaTime, 0, 10);
        _wallSlideInputLock = Mathf.Clamp(_wallSlideInputLock - Time.deltaTime, 0, 10);
        _nonPlayerRelatedInputLock = Mathf.Clamp(_nonPlayerRelatedInputLock - Time.deltaTime, 0, 10);

        _currentWallSlideCd = Mathf.Clamp(_currentWallSlideCd - Time.deltaTime, 0, _wallSlideCd);


        if(_expulsionTime > 0f)
        {
            _rb.gravityScale = 0;
        }
        else
        {
            _rb.gravityScale = _startGravityScale;
        }


        // Grounded() also fires the enter/exit callbacks, so calling it here updates _lastGrounded
        // as a side effect.
        if (Grounded())
        {
            if (_superFall)
            {
                // A super fall ends in SuperLanding only once the body has actually stopped
                // falling, meaning vertical speed above -1.
                if (_rb.velocity.y > -1)
                {
                    SuperLanding();
                }
            }

            transform.eulerAngles = new Vector3(0, 0, -_slopeAngle);
            _movementAngle = new Vector3(0, 0, -_slopeAngle);

            _rb.drag = 1.5f;

            // Landing after a wall jump removes the leftover sideways momentum and gives control
            // back at once instead of waiting out the 2 second lock.
            if(_wallJumpInputLock > 0f)
            {
                _rb.velocity = new Vector2(0, _rb.velocity.y);
                _wallJumpInputLock = 0f;
            }


        }
        else if(!Grounded() && _wallSliding)
        {
            transform.eulerAngles = new Vector3(0, 0, -_wallAngle);
        }
        else
        {
            _slopeAngle = 0f;
        }


        // On a rope, drag is restored if Fall zeroed it, and the jump locks are cleared so input
        // works while swinging.
        if (_onRope)
        {
            if(_rb.drag == 0)
            {
                _rb.drag = 1.5f;
            }

            _wallJumpInputLock = 0f;
            _superLandingInputLock = 0f;
        }
    }

    void FixedUpdate()
    {
        Movement();
    }

    private void Inputs()
    {
        if (_expulsionTime <= 0 && _wallJumpInputLock <= 0 && _superLandingInputLock <= 0 && _wallSlideInputLock <= 0 && _nonPlayerRelatedInputLock <= 0 && !_locked)
        {
            // Stick input is snapped to -1, 0 or 1 before smoothing, so analog magnitude is
            // ignored.
            float _insideInput = System.Math.Abs(_inputs._Actions.Move) > 0 ? (_inputs._Actions.Move > 0 ? 1 : -1) : 0;

            // Eases toward the snapped value; at 60 fps the factor is about 0.17, covering roughly
            // a sixth of the remaining gap each frame.
            _inputX = Mathf.Lerp(_inputX, _insideInput, Time.deltaTime * 10);
        }
        else
        {
            _inputX = 0;
        }



        // Jump presses are read even during input locks; only _locked blocks them, inside
        // TriggerJump.
        if(_inputs._Actions.Jump.WasPressed)
        {
           TriggerJump();
        }
    }

    public void TriggerJump()
    {
        if (!_locked)
        {
            // Three branches: ground jump on a gentle enough slope, buffered wall jump when
            // airborne, or release from the rope; a steep-slope press while grounded does nothing.
            if (Grounded() && Mathf.Abs(_slopeAngle) <= _jumpAngleLimit && !_onRope)
            {
                Jump();
            }
            else if(!Grounded() && !_onRope)
            {
                SetWallJump(true);
            }
            else if(_onRope)
            {
                RopeJump();
            }
        }
    }

    private void SetWallJump(bool state)
    {
        for(int i = 0; i < _wallJumpTolerance.Length; i++)
        {
            _wallJumpTolerance[i] = state;
        }
    }

    private void Acceleration()
    {
        // High speed is cancelled as soon as the smoothed input drops to 0.7 or below, e.g. when
        // the player eases off the stick.
        if(!(Mathf.Abs(_inputX) > 0.7f))
        {
            if (_acceleration)
            {
                _acceleration = false;
            }
        }
    }

    public void Accelerate()
    {
        _acceleration = true;
        Instantiate(_accelerationFX,transform.position, Quaternion.identity,transform);
    }

    private void Fall()
    {


        // Fast falls of 10 units per second or more lose all drag, unless wall sliding, so they
        // keep speeding up toward the super-fall threshold.
        if(_rb.velocity.y <= -10 && _rb.drag > 0 && !_wallSliding)
        {
            _rb.drag = 0;
        }
        else if(!_wallSliding)
        {
            _drag = 1.5f;
        }

        if(_rb.velocity.y <= _superFallVelocity && !_superFall)
        {
            _superFallTrailEmission.enabled = true;
            _superFall = true;
        }
        else if(_superFall && !Grounded())
        {
            if(_rb.velocity.y > _superFallVelocity)
            {
                _superFallTrailEmission.enabled = false;
                _superFall = false;
            }
        }

    }

    private void SuperLanding()
    {
        Instantiate(_superLandingFX, transform.position + new Vector3(0, -0.75f,0), Quaternion.identity);
        // Blocks input for 0.2 seconds after the impact.
        _superLandingInputLock = 0.2f;

        CameraManager._instance.ShakeActualCam(0.2f, 10, 0, 90);
        _superFall = false;
        _superFallTrailEmission.enabled = false;

        StartCoroutine(InputsManager._instance.Vibrate(1f, 0.2f));
    }

    private void Movement()
    {

        // Turning is allowed only on the ground or on a rope, so the facing direction stays fixed
        // in mid-air.
        if (_facingRight && _inputX < 0 || !_facingRight && _inputX > 0)
        {
            if (Grounded() || _onRope)
            {
                Flip();
            }      
        }



        float _currentSpeed = 0;
        if (_acceleration && !_onRope)
        {
            _currentSpeed = _highSpeed;
        }
        else
        {
            _currentSpeed = _speed;
        }

        // Called from FixedUpdate, so Time.deltaTime is the fixed step; e.g. _inputX 1 and _speed
        // 10 at a 0.02 step move 0.2 units per step.
        Vector3 _force = new Vector3(_inputX * _currentSpeed, 0) * Time.deltaTime;

        if (Grounded())
        {
            Vector3 _newForce = new Vector3(_inputX, 0, 0);
            // On the ground the horizontal step is rotated by the slope so the character follows
            // the surface instead of pushing into it.
            _newForce = Quaternion.AngleAxis(-_slopeAngle, Vector3.forward) * _newForce;
            _force = _newForce * _currentSpeed * Time.deltaTime;
        }

        // Moves the transform directly, bypassing the rigidbody, so this horizontal motion adds to
        // any velocity from impulses.
        transform.position += _force;
    }

    void Flip()
    {
        _facingRight = !_facingRight;
        _direction *= -1;
    }

    public void Bump(Vector3 force)
    {
        _wallJumpInputLock = 0;
        _rb.velocity = Vector2.zero;
        _rb.AddForce(force, ForceMode2D.Impulse);
        transform.DORotate(transform.eulerAngles + Vector3.forward * -90 * _direction, 0.3f).Play();
    }

    private void Jump()
    {
        // Clears the grounded history on the next frame so Grounded() turns false right after
        // take-off instead of lingering for up to 6 frames.
        StartCoroutine(GroundedReset());

        // Replaces the whole velocity, discarding any horizontal momentum from earlier impulses.
        _rb.velocity = new Vector2(0, _jumpForce);


        // Every jump-type action tweens a quarter turn over 0.3 seconds in the facing direction.
        transform.DORotate(transform.eulerAngles + Vector3.forward * -90 * _direction, 0.3f).Play();
    }

    private void WallJump()
    {
        // Emptying the buffer makes one press produce exactly one wall jump.
        SetWallJump(false);

        // Turns away from the wall when facing it, so _direction points off the wall before the
        // impulse is applied.
        if ((_wallOnLeft && !_facingRight)|| (_wallOnRight && _facingRight))
        {
            Flip();
        }

        _inputX = 0;
        AudioManager.instance.PlaySound("SFX WallJump");
        _rb.velocity = Vector2.zero;
        _rb.drag = 1.5f;
        // Equal horizontal and vertical components push diagonally at 45 degrees away from the
        // wall.
        _rb.AddForce(new Vector2(_direction * _wallJumpForce, _wallJumpForce), ForceMode2D.Impulse);
        Instantiate(_wallJumpFX, transform.position, Quaternion.identity);
        // Input stays locked for up to 2 seconds, though landing or touching another wall clears
        // it earlier.
        _wallJumpInputLock = 2f;
        _wallSlideInputLock = 0f;
        transform.DORotate(transform.eulerAngles + Vector3.forward * -90 * _direction, 0.3f).Play();
        // Starts the cooldown that stops WallSlide from grabbing the same wall straight away.
        _currentWallSlideCd = _wallSlideCd;
    }

    public void PickRope()
    {
    }

    private void DropRope()
    {
        _Rope.Drop();
        _onRope = false;
        // Restores rotation locking on the rigidbody when leaving the rope.
        _rb.freezeRotation = true;
        _rb.drag = 1.5f;
        Instantiate(_ropePickFX, transform.position,transform.rotation, transform);
    }

    private void RopeJump()
    {
        DropRope();
        Vector2 force = new Vector2(_direction, 1.5f) * _onRopeJumpForce;

        // With near-zero input the rope jump goes straight up; otherwise it uses (_direction, 1.5)
        // scaled by _onRopeJumpForce.
        if(Mathf.Abs(_inputX) <= 0.1f)
        {
            force = new Vector2(0, _onRopeJumpForce);
        }

        _rb.AddForce(force, ForceMode2D.Impulse);
        transform.DORotate(transform.eulerAngles + Vector3.forward * -90 * _direction, 0.3f).Play();
        AudioManager.instance.PlaySound("SFX LeaveSwing");
    }

    private void TrailsActivation()
    {
        _wallJumpTrail.SetActive(_wallJumpInputLock > 0);
        // Trails sit 0.75 units behind the character relative to _direction.
        _wallJumpTrail.transform.position = new Vector3(transform.position.x - 0.75f * _direction, transform.position.y, transform.position.z);
        _wallJumpTrail.transform.eulerAngles = new Vector3(0f, 0f, -_slopeAngle);

        _trailEmission.enabled = Grounded() && Mathf.Abs(_inputX) >= 0.7f;
        _trail.transform.position = new Vector3(transform.position.x - 0.75f * _direction, transform.position.y - 0.75f, transform.position.z);
        _highSpeedTrailEmission.enabled = _acceleration;
        _wallSlideTrailEmission.enabled = _wallSliding && !Grounded() && _rb.velocity.y < 1;

        float direction = 0f;

        // The wall-slide trail moves to the side where a wall was last detected; with no wall it
        // keeps its previous position.
        if(_wallOnLeft)
        {
            direction = -1f;
        }else if (_wallOnRight)
        {
            direction = 1f;
        }

        if(direction != 0f)
            _wallSlideTrail.transform.position = new Vector3(transform.position.x + 0.75f * direction, transform.position.y + 0.75f, transform.position.z);
        _wallSlideTrail.transform.eulerAngles = new Vector3(0, 0, 90);

    }

    public IEnumerator ResetTrails()
    {
        // Pausing TrailsActivation until the end of the frame keeps it from re-enabling the
        // emitters that were just switched off.
        _trailsUpdate = false;

        _wallJumpTrail.SetActive(false);

        _trailEmission.enabled = false;
        _highSpeedTrailEmission.enabled = false;
        _wallSlideTrailEmission.enabled = false;

        yield return new WaitForEndOfFrame();
        _trailsUpdate = true;
    }

    private void GroundCheck()
    {
        // Slope pass: five rays spaced 0.375 apart from -0.75 to +0.75 under the centre; each hit
        // overwrites the angle, so the last hitting ray wins unless the early break fires.
        float _raycastOriginValue = -CHARACTER_LENGHT / 2;
        bool _slopeCalculationExecuted = false;

        for (int i = 0; i <= 4; i++)
        {
            Vector3 _downLineOrigin = new Vector3(transform.position.x + _raycastOriginValue, transform.position.y, transform.position.z);
            Debug.DrawLine(_downLineOrigin, _downLineOrigin + Vector3.down * _groundCheckDistance, Color.red);

            RaycastHit2D _slopeHit = Physics2D.Raycast(new Vector2(transform.position.x + _raycastOriginValue, transform.position.y),
                Vector2.down, _groundCheckDistance, _groundCheckLayer);

            // The slope is measured only while Grounded() already holds, so it uses the previous
            // frames' grounded state.
            if (_slopeHit.collider != null && Grounded())
            {
                _slopeAngle = Mathf.Atan2(_slopeHit.normal.x, _slopeHit.normal.y) * Mathf.Rad2Deg;
                _slopeCalculationExecuted = true;
            }

            // Integer division: with the default count of 3 this is index 1, so the pass stops
            // after the second ray if either of the first two hit.
            if(i == _groundCheckRaycastCount / 2 && _slopeCalculationExecuted)
            {
                break;
            }

            _raycastOriginValue += CHARACTER_LENGHT / 4;
        }


        _raycastOriginValue = -CHARACTER_LENGHT / 2;

        // Grounded pass: the loop is inclusive, so a count of 3 casts 4 rays at -0.75, -0.25, 0.25
        // and 0.75; the first hit marks this frame grounded.
        for (int i = 0; i <= _groundCheckRaycastCount; i++)
        {
            Vector3 _downLineOrigin = new Vector3(transform.position.x + _raycastOriginValue, transform.position.y, transform.position.z);
            Debug.DrawLine(_downLineOrigin, _downLineOrigin + Vector3.down * _groundCheckDistance, Color.yellow);

            RaycastHit2D _groundHit = Physics2D.Raycast(new Vector2(transform.position.x + _raycastOriginValue, transform.position.y),
                Vector2.down, _groundCheckDistance, _groundCheckLayer);

            if(_groundHit.collider != null)
            {
                _grounded[_groundCheckIndex] = true;
                return;
            }

            _raycastOriginValue += CHARACTER_LENGHT / _groundCheckRaycastCount;
        }
        

        _grounded[_groundCheckIndex] = false;
    }

    private void OnGroundedEnter()
    {
        _wallSlideInputLock = 0f;
    }

    private void OnGroundedExit()
    {
    }

    /// <summary>
    /// Returns true if any slot of the history buffer is true, and uses _lastGrounded to fire
    /// OnGroundedEnter and OnGroundedExit once per change.
    /// </summary>
    public bool Grounded()
    {
        for(int i = 0; i < _grounded.Length; i++)
        {
            if (_grounded[i])
            {
                if (!_lastGrounded)
                {
                    OnGroundedEnter();
                    _lastGrounded = true;
                }

                return true;
            }
        }

        if(_lastGrounded)
        {
            _lastGrounded = false;
            OnGroundedExit();
        }
        
        return false;
    }

    private IEnumerator GroundedReset()
    {
        yield return null;

        for(int i = 0; i < _grounded.Length; i++)
        {
            _grounded[i] = false;
        }
    }

    private void WallSlide()
    {
        float _raycastOriginValue = -CHARACTER_LENGHT / 2;

        // Ray reach grows from half the side (0.75) toward half the diagonal (about 1.06) as the
        // body rotates; Lerp clamps t, so e.g. 30 degrees gives about 0.96 while 45 degrees or
        // more up to 90 gives the full 1.06.
        float _actualExtents = Mathf.Lerp(CHARACTER_LENGHT / 2, Mathf.Sqrt(CHARACTER_LENGHT * CHARACTER_LENGHT / 4 + CHARACTER_LENGHT * CHARACTER_LENGHT / 4), (transform.eulerAngles.z / 45) % 2);


        // Reuses the ground ray count for vertical spacing: rays at heights -0.75 to +0.75, each
        // checking both sides with 0.3 units of margin.
        for (int i = 0; i <= _groundCheckRaycastCount; i++)
        {
            Vector3 _downLineOrigin = new Vector3(transform.position.x, transform.position.y + _raycastOriginValue, transform.position.z);
            Debug.DrawLine(_downLineOrigin, _downLineOrigin + Vector3.right * _direction * (_actualExtents + 0.3f), Color.yellow);
            Debug.DrawLine(_downLineOrigin, _downLineOrigin + Vector3.left * _direction * (_actualExtents + 0.3f), Color.yellow);

            _wallOnLeft = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + _raycastOriginValue),
                                            Vector2.left, _actualExtents + 0.3f, _wallSlideLayer);

            _wallOnRight = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + _raycastOriginValue),
                                  Vector2.right, _actualExtents + 0.3f, _wallSlideLayer);

            // Sliding needs a wall contact, no grounded history and an expired wall-jump cooldown;
            // the first matching ray decides and returns.
            if ((_wallOnLeft || _wallOnRight) && !Grounded() && _currentWallSlideCd <= 0)
            {
                if (!_wallSliding)
                {
                    OnWallSlideEnter();
                    _wallSliding = true;
                }


                    // Wall drag applies only while moving down or nearly still, so upward motion
                    // along a wall is slowed only by the normal 1.5 drag.
                    if (_rb.velocity.y < 0.05f)
                {
                    _rb.drag = _wallSlideFactor;
                }
                else
                {
                    _rb.drag = 1.5f;
                }

                // A left wall wins when both sides hit; its normal gives the angle Update uses to
                // tilt the body.
                RaycastHit2D _wallHit = _wallOnLeft;
                if (_wallOnLeft)
                {
                    _wallHit = _wallOnLeft;
                }else if(_wallOnRight)
                {
                    _wallHit = _wallOnRight;
                }

                _wallAngle = Mathf.Atan2(_wallHit.normal.x, _wallHit.normal.y) * Mathf.Rad2Deg;
                return;
            }

            _raycastOriginValue += CHARACTER_LENGHT / _groundCheckRaycastCount;
        }

        if (_wallSliding)
        {
            OnWallSlideExit();
            _wallSliding = false;
        }
    }

    private void OnWallSlideEnter()
    {
        // Reaching a wall during a wall jump adds a 0.14 second input lock, and the wall-jump lock
        // is then cleared either way.
        if (!Grounded() && _wallJumpInputLock > 0)
        {
            _wallSlideInputLock = 0.14f;
        }

        _wallJumpInputLock = 0f;
    }

    private void OnWallSlideExit()
    {
        _rb.drag = 1.5f;
        _wallSlideInputLock = 0f;
    }

    public void ResetForce(float inputLock)
    {
        // Subtracting the x component leaves only vertical velocity.
        _rb.velocity -= new Vector2(_rb.velocity.x, 0);
        _nonPlayerRelatedInputLock = inputLock;
    }

    public void Death()
    {
        // In hardcore mode death reloads the current scene and none of the respawn handling below
        // runs.
        if(GameHandler._instance && GameHandler._instance._playerData.hardcoreMode )
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        else
        {
            transform.parent = null;

            _acceleration = false;

            _wallJumpInputLock = 0f;
            _wallSlideInputLock = 0f;
            _superLandingInputLock = 0f;
            _expulsionTime = 0f;

            StartCoroutine(InputsManager._instance.Vibrate(0.5f, 0.2f));

            if (_onRope)
            {
                DropRope();
            }

            StartCoroutine(ResetTrails());

            // The collider is off while teleporting to the respawn point and is switched back on
            // afterwards.
            _collider.enabled = false;

            Instantiate(_deathFX, transform.position, Quaternion.identity);

            AudioManager.instance.PlaySound("SFX Death");
            _rb.velocity = Vector2.zero;
            transform.position = GameManager._instance._respawnPosition;

            _collider.enabled = true;
            Instantiate(_respawnFX, transform.position, Quaternion.identity, transform);


            CameraManager._instance.ChangeView(0);

            OnDeath.Invoke();
        }
    }

    [ContextMenu("Victory")]
    public void Victory()
    {
        _locked = true;
        // Becoming kinematic stops gravity and impulses so the tweens alone control the body.
        _rb.isKinematic = true;
        _rb.velocity = Vector2.zero;


        GameObject fx = Instantiate(_victory1FX, transform.position, Quaternion.identity, transform);
        AudioManager.instance.PlayClip("SFX End");
        transform.DORotate(transform.eulerAngles + Vector3.forward * -180 * _direction, 3).Play();
        transform.DOMoveY(transform.position.y + 10, 3).Play().OnComplete(()=> 
        {
            // Raycasts straight down from the raised position; the 0.05 second slam then lands
            // 0.75 units, half the body, above the hit point.
            RaycastHit2D _groundHit = Physics2D.Raycast(transform.position,
            Vector2.down, Mathf.Infinity, _groundCheckLayer);

            transform.DOMoveY(transform.position.y - _groundHit.distance + 0.75f, 0.05f).SetEase(Ease.OutExpo).Play().OnComplete(()=> 
            {
                Destroy(fx);
                Instantiate(_victory2FX, transform.position + new Vector3(0, -0.75f,0), Quaternion.identity);

                CameraManager._instance.ShakeActualCam(0.2f, 10, 0, 90);
                StartCoroutine(InputsManager._instance.Vibrate(0.75f, 0.2f));

                OnVictory.Invoke();
            });
        });
    }

   

}
