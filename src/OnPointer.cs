/*
 * Runs a menu's buttons and panels: hover and selection events fire configured UnityEvents, and
 * DOTween moves panels between their start position and a target transform, grows or shrinks their
 * child elements, and switches interactivity on or off. Static fields hold the first instance of
 * each MenuType and a shared MenuState, so any instance's methods act on those registered panels;
 * Start must have run on them first. A click usually locks the main menu buttons and plays a short
 * punch scale. The tween callback then exits the current panel and enters the next, which sets
 * _menuState, calls MenuNavigation and shows or hides the back button.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class OnPointer : RythmObject, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// Gates the four pointer and selection handlers; MainMenuLock, MainMenuUnlock, AbleBack and
    /// DisableBack set it together with the Button's own interactable flag.
    /// </summary>
    public bool _interactable = true;
    public UnityEvent OnPointerEnterActions;
    public UnityEvent OnPointerExitActions;
    public UnityEvent SpecificEvent;
    /// <summary>
    /// True while the panel sits at _positions[0]; the ...Animation methods read it on the
    /// registered instance to choose between enter and exit.
    /// </summary>
    public bool _uiActivated;
    public Vector3 _scaleOnEnter;
    public Vector3 _scaleOnClick;
    public Vector3 _specificScale;

    public GameObject[] _toActive;
    public Transform[] _positions;
    public Transform[] _toScale;
    /// <summary>
    /// Scales of _toScale captured in Start; enter tweens grow each element back to its entry here,
    /// and exit tweens shrink it to zero.
    /// </summary>
    private Vector3[] _toScaleStartScale;

    public int _index;
    public Button _button;
    public Text _text;
    public List<Text> _texts;
    public Button[] _buttons;
    /// <summary>
    /// Parallel to _buttons, but filled only on the registered main menu instance; on other
    /// instances it holds nulls.
    /// </summary>
    public OnPointer[] _buttonsOnPointer;
    public ParticleSystem[] _particleSystems;
    /// <summary>
    /// Read with the same index as _particleSystems in EmitFX, so it must be at least as long.
    /// </summary>
    public int[] _particleCounts;
    public AudioSource _source;
    public LevelUI _level;

    public static LevelContainer _levelContainer;

    public MenuType _menuType;
    /// <summary>
    /// The first instance of each MenuType to run Start claims the matching slot, and later ones
    /// are ignored; methods that use an unset slot throw NullReferenceException.
    /// </summary>
    public static OnPointer _mainMenu;
    public static OnPointer _levelSelection;
    public static OnPointer _settings;
    public static OnPointer _credits;
    public static OnPointer _neon;
    public static OnPointer _back;
    public static MenuState _menuState;

    public Vector3 _startScale;
    private Vector3 _startPos;
    private Vector3 _startLocalPos;
    private Vector3 _textLocalPos;
    public bool isSelected;


    void Start()
    {
        // Every instance resets the shared state here, so the menu always starts in Main whatever
        // order the Start calls run in.
        _menuState = MenuState.Main;
        _levelContainer = LevelContainer._instance;
        _startScale = transform.localScale;
        _startPos = transform.position;
        _startLocalPos = transform.localPosition;
        if(_text)
        _textLocalPos = _text.transform.localPosition;

        // Elements start hidden at zero scale and appear only when their panel's enter tween
        // completes.
        _toScaleStartScale = new Vector3[_toScale.Length];
        for(int i = 0;i<_toScaleStartScale.Length;i++)
        {
            _toScaleStartScale[i] = _toScale[i].localScale;
            _toScale[i].localScale = Vector3.zero;
        }

        if(_menuType == MenuType.MainMenu && _mainMenu == null)
        {
            _mainMenu = this;
        }
        if (_menuType == MenuType.LevelSelection && _levelSelection == null)
        {
            _levelSelection = this;
        }
        if (_menuType == MenuType.Settings && _settings == null)
        {
            _settings = this;
        }
        if (_menuType == MenuType.Credits && _credits == null)
        {
            _credits = this;
            // Credits content stays inactive until CreditsEnter's move completes.
            _toActive[0].SetActive(false);
        }
        if (_menuType == MenuType.Neon && _neon == null)
        {
            _neon = this;
        }
        if (_menuType == MenuType.Back && _back == null)
        {
            _back = this;
        }


        // Allocated on every instance, but the loop fills it only on the registered main menu,
        // whose array MainMenuLock and MainMenuUnlock index.
        _buttonsOnPointer = new OnPointer[_buttons.Length];
        if (_menuType == MenuType.MainMenu && _mainMenu == this)
        {
            for (int i = 0; i < _buttons.Length; i++)
            {
                _buttonsOnPointer[i] = _buttons[i].GetComponent<OnPointer>();
            }
        }

    }

    /// <summary>
    /// Keyboard or gamepad selection and pointer hover raise the same events, so both input paths
    /// give the same highlight.
    /// </summary>
    public void OnSelect(BaseEventData data)
    {
        if (_interactable)
        {
            OnPointerEnterActions.Invoke();
            isSelected = true;
        }
    }

    public void OnDeselect(BaseEventData data)
    {
        if (_interactable)
        {
            OnPointerExitActions.Invoke();
            isSelected = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_interactable)
        {
            OnPointerEnterActions.Invoke();
            isSelected = true;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (_interactable)
        {
            OnPointerExitActions.Invoke();
            isSelected = false;
        }
    }

    public void ScaleOnEnter()
    {
        // SetUpdate(true) runs the tween on unscaled time, so the hover scaling still plays when
        // Time.timeScale is 0; the other tweens in this class lack it.
        transform.DOScale(_scaleOnEnter, 0.2f).SetUpdate(true).Play();
    }
    public void ScaleOnExit()
    {
        transform.DOScale(_startScale, 0.2f).SetUpdate(true).Play();
    }
    public void ScaleOnClick()
    {
        // Grows to _scaleOnClick in 0.2 s, then returns to _startScale in 0.1 s, 0.3 s in all.
        transform.DOScale(_scaleOnClick, 0.2f).SetUpdate(true).Play().OnComplete(() =>
        {
            transform.DOScale(_startScale, 0.1f).SetUpdate(true).Play();
        });
    }
    /// <summary>
    /// Toggles this panel. A closed panel punches, then moves to _positions[0] at _specificScale;
    /// an open one punches, then returns to its start position and scale. The button stays off
    /// during the 0.2 s punch so a second click can't start a second toggle.
    /// </summary>
    public void StartAnimation()
    {
        if (!_uiActivated)
        {
            MainMenuLock();
            _button.interactable = false;
            transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
            {
                transform.DOScale(_specificScale, 0.2f).Play();
                transform.DOMove(_positions[0].position, 0.2f).Play();
                _button.interactable = true;
                _uiActivated = true;
                SelectMenu();
                MenuNavigation._instance.SetNeonBeat(true);
            });
        }
        else
        {
            MainMenuLock();
            _button.interactable = false;
            transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
            {
                transform.DOMove(_startPos, 0.2f).Play();
                transform.DOScale(_startScale, 0.2f).Play();
                _button.interactable = true;
                _uiActivated = false;
                DisableBack();
                SelectMenu();
                MenuNavigation._instance.SetNeonBeat(false);
            });
            // Runs at once, before the punch finishes, whereas the opening branch does its
            // navigation work only in the callback.
            MenuNavigation._instance.StartNav();
        }
    }

    /// <summary>
    /// Chooses the panel by the shared _menuState; the chosen method then opens or closes it based
    /// on its _uiActivated.
    /// </summary>
    void SelectMenu()
    {
        if (_menuState == MenuState.Main)
        {
            MainMenuAnimation();
        }
        else if (_menuState == MenuState.LevelSelection)
        {
            LevelSelectionAnimation();
        }
        else if (_menuState == MenuState.Settings)
        {
            SettingsAnimation();
        }
        else if (_menuState == MenuState.Credits)
        {
            CreditsAnimation();
        }
    }

    /// <summary>
    /// Needs _mainMenu registered and its _buttonsOnPointer filled, because both arrays are indexed
    /// with the same i.
    /// </summary>
    public void MainMenuUnlock()
    {
        for (int i = 0; i < _mainMenu._buttons.Length; i++)
        {
            _mainMenu._buttons[i].interactable = true;
            _mainMenu._buttonsOnPointer[i]._interactable = true;
        }
    }
    public void MainMenuLock()
    {
        for (int i = 0; i < _mainMenu._buttons.Length; i++)
        {
            _mainMenu._buttons[i].interactable = false;
            _mainMenu._buttonsOnPointer[i]._interactable = false;
        }
    }

    public void MainMenuAnimation()
    {
        if (!_mainMenu._uiActivated)
        {
            MainMenuEnter();
        }
        else
        {
            MainMenuExit();
        }
    }
    public void LevelSelectionAnimation()
    {
        if (!_levelSelection._uiActivated)
        {
            LevelSelectionEnter();
        }
        else
        {
            LevelSelectionExit();
        }
    }
    public void SettingsAnimation()
    {
        if (!_settings._uiActivated)
        {
            SettingsEnter();
        }
        else
        {
            SettingsExit();
        }
    }
    public void CreditsAnimation()
    {
        if (!_credits._uiActivated)
        {
            CreditsEnter();
        }
        else
        {
            CreditsExit();
        }
    }

    /// <summary>
    /// _uiActivated is set at once, not in the callback, so a second toggle during the 0.2 s move
    /// would exit; the buttons unlock and the elements grow only after the panel arrives.
    /// </summary>
    public void MainMenuEnter()
    {
        _menuState = MenuState.Main;
        MenuNavigation._instance.SetNeonBeat(true);
        MenuNavigation._instance.SetBack();
        _mainMenu.transform.DOMove(_mainMenu._positions[0].position, 0.2f).Play().OnComplete(() =>
        {
            MenuNavigation._instance.MainMenuNav();
            MainMenuUnlock();
            for (int i = 0; i < _mainMenu._toScale.Length; i++)
            {
                _mainMenu._toScale[i].DOScale(_mainMenu._toScaleStartScale[i], 0.2f).Play();
            }
        });
        _mainMenu._uiActivated = true;
        // The main menu is the root state, so the back button is hidden here.
        DisableBack();
    }
    public void MainMenuExit()
    {
        _mainMenu.transform.DOMove(_mainMenu._startPos, 0.2f).Play().OnComplete(() =>
        {
            for (int i = 0; i < _mainMenu._toScale.Length; i++)
            {
                _mainMenu._toScale[i].DOScale(Vector3.zero, 0.2f).Play();
            }
        });
        _mainMenu._uiActivated = false;
    }

    public void LevelSelectionEnter()
    {
        _menuState = MenuState.LevelSelection;
        MenuNavigation._instance.LevelSelectionNav();
        MenuNavigation._instance.SetNeonBeat(true);
        MenuNavigation._instance.SetBack();
        _levelSelection.transform.DOMove(_levelSelection._positions[0].position, 0.2f).Play().OnComplete(() =>
        {
            // The levels move only after the panel reaches its target.
            _levelContainer.MoveLevels();
            for (int i = 0; i < _levelSelection._toScale.Length; i++)
            {
                _levelSelection._toScale[i].DOScale(_levelSelection._toScaleStartScale[i], 0.2f).Play();
            }
        });
        // Shows the back button at once, while the panel is still moving.
        AbleBack();
        _levelSelection._uiActivated = true;
    }
    public void LevelSelectionExit()
    {
        // Runs at once rather than in the callback, so the levels hide while the panel is still
        // leaving; it also runs when the panel was never open.
        _levelContainer.HideLevels();
        _levelSelection.transform.DOMove(_levelSelection._startPos, 0.2f).Play().OnComplete(() =>
        {

            for (int i = 0; i < _levelSelection._toScale.Length; i++)
            {
                _levelSelection._toScale[i].DOScale(Vector3.zero, 0.2f).Play();
            }
        });
        _levelSelection._uiActivated = false;
    }

    public void SettingsEnter()
    {
        _menuState = MenuState.Settings;
        MenuNavigation._instance.SettingsNav();
        MenuNavigation._instance.SetNeonBeat(true);
        MenuNavigation._instance.SetBack();
        _settings.transform.DOMove(_settings._positions[0].position, 0.2f).Play().OnComplete(() =>
        {
            for (int i = 0; i < _settings._toScale.Length; i++)
            {
                _settings._toScale[i].DOScale(_settings._toScaleStartScale[i], 0.2f).Play();
            }
        });
        // Shows the back button, which leads back to the main menu.
        AbleBack();
        _settings._uiActivated = true;
    }
    public void SettingsExit()
    {
        _settings.transform.DOMove(_settings._startPos, 0.2f).Play().OnComplete(() =>
        {
            for (int i = 0; i < _settings._toScale.Length; i++)
            {
                _settings._toScale[i].DOScale(Vector3.zero, 0.2f).Play();
            }
        });
        _settings._uiActivated = false;
    }

    public void CreditsEnter()
    {
        _menuState = MenuState.Credits;
        MenuNavigation._instance.CreditsNav();
        MenuNavigation._instance.SetNeonBeat(true);
        MenuNavigation._instance.SetBack();
        _credits.transform.DOMove(_credits._positions[0].position, 0.2f).Play().OnComplete(() =>
        {
            for (int i = 0; i < _credits._toScale.Length; i++)
            {
                _credits._toScale[i].DOScale(_credits._toScaleStartScale[i], 0.2f).Play();
            }
            // Shown only once the move and the scale tweens have started, matching the
            // deactivation in Start.
            _credits._toActive[0].SetActive(true);
        });
        AbleBack();
        _credits._uiActivated = true;
    }
    public void CreditsExit()
    {
        _credits.transform.DOMove(_credits._startPos, 0.2f).Play().OnComplete(() =>
        {
            for (int i = 0; i < _credits._toScale.Length; i++)
            {
                _credits._toScale[i].DOScale(Vector3.zero, 0.2f).Play();
            }
            // Hidden only after the panel is back in place.
            _credits._toActive[0].SetActive(false);
        });
        _credits._uiActivated = false;
    }

    /// <summary>
    /// Closes all four panels and the back button, then fades _neon's audio to 0 over 0.5 s while
    /// moving _neon to _positions[1] over 0.2 s. The scene starts loading when the move ends, so
    /// the fade is still running then.
    /// </summary>
    public void PlayLevel()
    {
        MainMenuExit();
        LevelSelectionExit();
        CreditsExit();
        SettingsExit();
        DisableBack();
        Pointer._instance.Disable();
        DOTween.To(() => _neon._source.volume, x => _neon._source.volume = x, 0, 0.5f).Play();
        _neon.transform.DOMove(_neon._positions[1].position, 0.2f).Play().OnComplete(() =>
        {
            string toLoad = _level._sceneToLoad;
            // On a mobile platform the "TUTORIAL" scene name is swapped for the mobile tutorial
            // scene; any other name loads as given.
            if (toLoad == "TUTORIAL" && Application.isMobilePlatform)
            {
                toLoad = "Mobile Tutorial Video";
            }
            SceneManager.LoadSceneAsync(toLoad);
        });
    }
    /// <summary>
    /// After the 0.2 s punch, returns the label and the button to their rest positions, then swaps
    /// the main menu for level selection.
    /// </summary>
    public void PlayClickAnimation()
    {
        _button.interactable = false;
        MainMenuLock();
        transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
        {
            ButtonAnimationExit();
            _button.interactable = true;
            transform.DOLocalMove(_startLocalPos, 0.2f).Play();

            MainMenuExit();
            LevelSelectionEnter();
        });
    }

    /// <summary>
    /// Same close-and-fade sequence as PlayLevel, but the application quits when _neon's move ends.
    /// </summary>
    public void QuitAnimation()
    {
        MainMenuExit();
        LevelSelectionExit();
        CreditsExit();
        SettingsExit();
        DisableBack();
        Pointer._instance.Disable();
        DOTween.To(() => _neon._source.volume, x => _neon._source.volume = x, 0, 0.5f).Play();

        _neon.transform.DOMove(_neon._positions[1].position, 0.2f).Play().OnComplete(() =>
        {
            Application.Quit();
        });
    }

    /// <summary>
    /// Same pattern as PlayClickAnimation, but opens the settings panel.
    /// </summary>
    public void Settings()
    {
        _button.interactable = false;
        MainMenuLock();
        transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
        {
            ButtonAnimationExit();
            _button.interactable = true;
            transform.DOLocalMove(_startLocalPos, 0.2f).Play();

            MainMenuExit();
            SettingsEnter();
        });
    }
    /// <summary>
    /// Same pattern as PlayClickAnimation, but opens the credits panel.
    /// </summary>
    public void Credits()
    {
        _button.interactable = false;
        MainMenuLock();
        transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
        {
            ButtonAnimationExit();
            _button.interactable = true;
            transform.DOLocalMove(_startLocalPos, 0.2f).Play();

            MainMenuExit();
            CreditsEnter();
        });
    }

    /// <summary>
    /// Needs _back registered with its _button and _positions[0] set.
    /// </summary>
    public void AbleBack()
    {
        _back._button.interactable = true;
        _back._interactable = true;
        _back.transform.DOMove(_back._positions[0].position, 0.2f).Play();
    }
    public void DisableBack()
    {
        _back._button.interactable = false;
        _back._interactable = false;
        _back.transform.DOMove(_back._startPos, 0.2f).Play();
    }
    /// <summary>
    /// Ignored in the Main state. Clearing _activated stops OnAboveSampleValueReached from pulsing
    /// this button. After saving and the punch, the main menu enters and the other three panels
    /// exit; each exit runs whether or not its panel was open.
    /// </summary>
    public void Back()
    {
        if (_menuState != MenuState.Main)
        {
            _activated = false;
            GameHandler._instance.Save();
            transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
            {
                transform.DOScale(_startScale, 0.2f).Play();

                MainMenuEnter();
                LevelSelectionExit();
                SettingsExit();
                CreditsExit();
            });
        }
    }

    public enum MenuState
    {
        Main,
        LevelSelection,
        Settings,
        Credits
    }

    public enum MenuType
    {
        None,
        MainMenu,
        LevelSelection,
        Settings,
        Credits,
        Neon,
        Back
    }

    /// <summary>
    /// Moves the selected level index by -1; ArrowDown moves it by +1.
    /// </summary>
    public void ArrowUp()
    {
        _levelContainer.IncrementLevelID(-1);
    }

    public void ArrowDown()
    {
        _levelContainer.IncrementLevelID(1);
    }

    public void ToMenu()
    {
        _button.interactable = false;

        transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
        {
            SceneManager.LoadSceneAsync("Menu");
        });


    }
    public void Replay()
    {
        _button.interactable = false;

        transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
        {
            SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        });
    }
    /// <summary>
    /// Example: a _levelID of 3 gives build index 5, which loads if it is at most
    /// Constants.LEVELCOUNT; otherwise the "Menu" scene loads.
    /// </summary>
    public void NextLevel()
    {
        _button.interactable = false;

        transform.DOScale(_scaleOnClick, 0.2f).Play().OnComplete(() =>
        {
            int nextLevel = GameManager._instance._levelID + 2;
            if (nextLevel <= Constants.LEVELCOUNT)
            {
                SceneManager.LoadSceneAsync(nextLevel);
            }
            else
            {
                SceneManager.LoadSceneAsync("Menu");
            }
        });
    }

    public void CreditsButtonClick()
    {
        CreditsContainer._instance.SetPositions(this);
    }

    /// <summary>
    /// Acts only while _activated. It pulses to _specificScale, then settles at _scaleOnEnter if
    /// still activated, or at _startScale if the button was deactivated during the pulse.
    /// </summary>
    public override void OnAboveSampleValueReached()
    {
        if (_activated)
        {
            transform.DOScale(_specificScale, 0.2f).Play().OnComplete(() =>
            {
                if (_activated)
                {
                    transform.DOScale(_scaleOnEnter, 0.2f).Play();
                }
                else
                {
                    transform.DOScale(_startScale, 0.2f).Play();
                }
            });
        }
    }

    /// <summary>
    /// A duration of 0 makes the scale change at once; the label moves to the world position of
    /// _positions[0], and ButtonAnimationExit later returns it to the local position saved in
    /// Start.
    /// </summary>
    public void ButtonAnimationEnter()
    {
        _activated = true;
        transform.DOScale(_scaleOnEnter, 0f).Play();
        _text.transform.DOMove(_positions[0].position, 0.2f).Play();

    }

    public void ButtonAnimationExit()
    {
        _activated = false;
        transform.DOScale(_startScale, 0.2f).Play();
        _text.transform.DOLocalMove(_textLocalPos, 0.2f).Play();
    }

    /// <summary>
    /// Variant for buttons without a moving label: it only sets _activated and scales.
    /// </summary>
    public void StaticButtonAnimationEnter()
    {
        _activated = true;
        transform.DOScale(_scaleOnEnter, 0.2f).Play();

    }

    public void StaticButtonAnimationExit()
    {
        _activated = false;
        transform.DOScale(_startScale, 0.2f).Play();
    }

    /// <summary>
    /// Emits _particleCounts[i] particles from each system in one burst.
    /// </summary>
    public void EmitFX()
    {
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            _particleSystems[i].Emit(_particleCounts[i]);
        }
    }

    /// <summary>
    /// Passes the clip name to AudioManager, so a UnityEvent can trigger a sound by name.
    /// </summary>
    public void UISound(string name)
    {
        AudioManager.instance.PlayClip(name);
    }
}
