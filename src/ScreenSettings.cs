/*
 * Drives a carousel-style resolution picker and a full-screen toggle. Start reads the current
 * screen state, builds a sorted list of distinct resolutions, creates one text element per entry
 * and centres the one that matches the current screen. Left and Right move _resolutionIndex with
 * wraparound, slide elements between _leftPos, the centre and _rightPos, and record the chosen
 * resolution. The resolution only changes when ApplyResolution sets it and reloads the active
 * scene.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenSettings : MonoBehaviour
{
    public bool _fullScreen;
    
    public Toggle _fullScreenToggle;

    public Dropdown _resDropdown;
    public ScrollRect _resScrollRect;

    /// <summary>
    /// The pending choice; it starts as the current resolution and is only applied by
    /// ApplyResolution.
    /// </summary>
    Resolution resolution;
    /// <summary>
    /// Sorted copy of Screen.resolutions. Element i of _resolutionElements shows entry i, so both
    /// lists must keep the same order.
    /// </summary>
    Resolution[] _resolutions;

    public int _resolutionIndex;

    public Transform _resParent;

    public GameObject _resolutionElementPrefab;

    public List<GameObject> _resolutionElements;

    public Transform _leftPos;
    public Transform _rightPos;

    public int previousIndex;

    private void Start()
    {
        _fullScreen = Screen.fullScreen;

        _fullScreenToggle.isOn = _fullScreen;
        resolution = Screen.currentResolution;
        SetResDropdown();
        
    }


    private void SetResDropdown()
    {
        _resScrollRect.enabled = true;
        // Distinct removes exact duplicates. Sorting by width, then height, then refresh rate
        // keeps modes of one size together, e.g. 1280x720 60Hz, then 1280x720 144Hz, then
        // 1920x1080 60Hz.
        _resolutions = Screen.resolutions.Distinct().OrderBy(x => x.width).ThenBy(x => x.height).ThenBy(x => x.refreshRate).ToArray();



        List<string> options = new List<string>();
        int currentResolutionIndex = 0;
        for (int i = 0; i < _resolutions.Length; i++)
        {
            string option = _resolutions[i].width + " x " + _resolutions[i].height + " " + _resolutions[i].refreshRate + "Hz";
            options.Add(option);

            if (_resolutions[i].width == Screen.currentResolution.width && _resolutions[i].height == Screen.currentResolution.height)
            {
                
                currentResolutionIndex = i;
            }
        }
        CreateResolutionElements(options);
        SetUpResolutionElements();
        
    }



    public void CreateResolutionElements(List<string> options)
    {
        _resolutionElements = new List<GameObject>();
        for (int i = 0;i < options.Count;i++)
        {
            GameObject newOBJ = Instantiate(_resolutionElementPrefab,_resParent);
            newOBJ.name = options[i];
            Text text = newOBJ.GetComponent<Text>();
            text.text = options[i];
            _resolutionElements.Add(newOBJ);
        }
    }

    public void SetUpResolutionElements()
    {
        // Height, width and refresh rate are packed into a Vector3 so a single comparison checks
        // all three; Unity's Vector3 equality tolerates tiny float differences.
        Vector3 _res = new Vector3(Screen.currentResolution.height, Screen.currentResolution.width, Screen.currentResolution.refreshRate);
        for (int i = 0; i < _resolutionElements.Count; i++)
        {
            Vector3 elementRes = new Vector3(_resolutions[i].height, _resolutions[i].width,_resolutions[i].refreshRate);
            if (_res == elementRes)
            {
                // The matching element sits at the parent's local origin, the visible centre,
                // while every other element waits at _leftPos. If no entry matches,
                // _resolutionIndex keeps its previous value and no element is centred.
                _resolutionElements[i].transform.localPosition = Vector3.zero;
                _resolutionIndex = i;
                
            }
            else
            {
                _resolutionElements[i].transform.position = _leftPos.position;
            }
        }
        
      
    }

    /// <summary>
    /// Slides the newly selected element in from the side given by right, pushes the previously
    /// selected element out the opposite way, then stores the new choice.
    /// </summary>
    public void PlaceResolutionElements(bool right)
    {
        for (int i = 0; i < _resolutionElements.Count; i++)
        {
            if(i == _resolutionIndex)
            {
                _resolutionElements[i].transform.position = right ? _rightPos.position : _leftPos.position;
                _resolutionElements[i].transform.DOLocalMove(Vector3.zero, 0.3f).Play();
            }
            else
            {
                // The previous element is one step back against the direction of travel, wrapped
                // with Mathf.Repeat. After Right wraps from 4 to 0 in a list of 5, it is
                // Repeat(-1, 5) = 4, which slides out to _leftPos while element 0 enters from
                // _rightPos.
                previousIndex = (int)Mathf.Repeat(_resolutionIndex + (right ? -1 : 1) , _resolutionElements.Count);
                _resolutionElements[previousIndex].transform.DOMove(!right ? _rightPos.position :_leftPos.position, 0.3f).Play();
            }
        }

        SetResolution(_resolutionIndex);
    }

    public void Left()
    {
        _resolutionIndex--;
       
        if (_resolutionIndex < 0)
        {
            // Wraps from the first element to the last.
            _resolutionIndex = _resolutionElements.Count -1;
            PlaceResolutionElements(false);

            return;
        }
        PlaceResolutionElements(false);
        
    }

    public void Right()
    {
        _resolutionIndex++;
        if (_resolutionIndex >= _resolutionElements.Count)
        {
            _resolutionIndex = 0;
            PlaceResolutionElements(true);
            return;
        }

        PlaceResolutionElements(true);
    }

    public void SetResolution(int resolutionIndex)
    {
        resolution = _resolutions[resolutionIndex];
    }

    public void ApplyResolution()
    {
        Screen.SetResolution(resolution.width, resolution.height, _fullScreen);
        // Reloading the active scene recreates this component, so Start rebuilds the list from the
        // new current resolution.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void SetFullScreen()
    {
        // Full screen is applied immediately and also kept for the next ApplyResolution call.
        _fullScreen = _fullScreenToggle.isOn;
        Screen.fullScreen = _fullScreen;
    }
}
