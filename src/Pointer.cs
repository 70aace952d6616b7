/*
 * Replaces the system cursor with a sprite and particle effects that follow the mouse in world
 * space, keeping the first instance in _instance. Start hides the system cursor and, when
 * _showCursor is false, switches off the effects and sprites. Disable and Enable fade the cursor
 * out or in and stop or restart its particles and click effect.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using InControl;

public class Pointer : MonoBehaviour
{
    public static Pointer _instance;

    public SpriteRenderer _cursorSprite;
    public Image _cursorImage;
    public ParticleSystem _clickFX;

    public ParticleSystem _pointer;
    private ParticleSystem.EmissionModule _trailEmission;

    public ParticleSystem _trail;
    private ParticleSystem.EmissionModule _pointerEmission;

    public bool _showCursor = true;
    private bool _click = true;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // A later copy destroys its whole GameObject, so _instance keeps pointing at the first
            // one.
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        Cursor.visible = false;

        _trailEmission = _trail.emission;
        _pointerEmission = _pointer.emission;

        if (!_showCursor)
        {
            _trailEmission.enabled = false;
            _pointerEmission.enabled = false;
            if (_cursorSprite)
                _cursorSprite.enabled = false;
            if (_cursorImage)
                _cursorImage.enabled = false;

        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 mousePos = Input.mousePosition;
        // Converting through Camera.main and then flattening z to 0 keeps the pointer in the 2D
        // plane.
        mousePos = Camera.main.ScreenToWorldPoint(mousePos);
        mousePos.z = 0;

        transform.position = mousePos;

        if (Input.GetMouseButtonDown(0) && _click)
        {
            _clickFX.Emit(1);
        }
    }

    public void Disable()
    {
        // Clicks stop emitting the click effect even when _showCursor is false.
        _click = false;
        if (_showCursor)
        {
            _trail.gameObject.SetActive(false);
            _pointer.gameObject.SetActive(false);

            _trailEmission = _trail.emission;
            _pointerEmission = _pointer.emission;

            _trailEmission.enabled = false;
            _pointerEmission.enabled = false;

            if (_cursorSprite)
                _cursorSprite.DOColor(new Color(1, 1, 1, 0), 0.2f).SetUpdate(true).Play();
            if (_cursorImage)
                _cursorImage.DOColor(new Color(1, 1, 1, 0), 0.2f).SetUpdate(true).Play();
        }
    }

    public void Enable()
    {
        _click = true;
        if (_showCursor)
        {
            _trail.gameObject.SetActive(true);
            _pointer.gameObject.SetActive(true);

            _trailEmission = _trail.emission;
            _pointerEmission = _pointer.emission;

            _trailEmission.enabled = true;
            _pointerEmission.enabled = true;

            if (_cursorSprite)
                _cursorSprite.DOColor(new Color(1, 1, 1, 1), 0.2f).SetUpdate(true).Play();
            if (_cursorImage)
                _cursorImage.DOColor(new Color(1, 1, 1, 1), 0.2f).SetUpdate(true).Play();
        }
    }
}
