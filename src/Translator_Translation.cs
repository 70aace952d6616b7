/*
 * Provides localized strings: each TranslationElement holds one text per language, and static
 * fields in Translation's nested classes hold those elements. Translation.LanguageID resolves the
 * active language on first read, and SetCurrentLanguage changes it and raises onLanguageChanged.
 * Translator components find an element by a dotted field path through reflection, write its text
 * into their Text component, and redo this whenever the event fires. TranslationUI builds a
 * carousel of language labels, slides between them with DOTween, and commits the chosen language
 * only through Apply.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Values 0 to 5 double as indexes into TranslationElement.CONTENT, so adding a language needs a
/// value here and an entry at the same position in every element's array; None means no language
/// has been resolved yet.
/// </summary>
public enum AvailableLanguage
{
    None = -1,
    English = 0,
    Français = 1,
    Español = 2,
    Português = 3,
    中文 = 4,
    Pусский = 5
}
 
[Serializable]
public class TranslationElement
{
    /// <summary>
    /// Indexed by AvailableLanguage value, so the constructor's argument order has to match the
    /// enum's order.
    /// </summary>
    public string[] CONTENT;

    public TranslationElement(string english, string french, string spanish, string portuguese, string chinese, string russian)
    {
        CONTENT = new string[] { english, french, spanish, portuguese, chinese ,russian };
    }

    /// <summary>
    /// Looks up the string for Translation.LanguageID, which may resolve and store the language on
    /// first use; with French selected, Menu.PLAY gives "Jouer", or "JOUER" when upperCase is true.
    /// ToUpper uses the current culture.
    /// </summary>
    public string VALUE(bool upperCase)
    {
        var result = CONTENT[Translation.LanguageID];
        if (upperCase)
            result = result.ToUpper();
        return result;
    }
}

public static class Translation
{
    public delegate void OnLanguageChanged();
    public static event OnLanguageChanged onLanguageChanged;

    /// <summary>
    /// None means unresolved; the LanguageID getter fills this in on its first read.
    /// </summary>
    public static AvailableLanguage currentLanguage = AvailableLanguage.None;

    /// <summary>
    /// Stores the language first, then calls GameHandler's SetLanguage, then notifies every
    /// subscriber, such as Translator.Translate; the null check skips raising the event when nobody
    /// has subscribed.
    /// </summary>
    public static void SetCurrentLanguage(AvailableLanguage language)
    {
        currentLanguage = language;
        GameHandler._instance.SetLanguage();
        if (onLanguageChanged != null)
            onLanguageChanged();
    }

    /// <summary>
    /// Returns the cached language when one is set. Otherwise it falls back, in order, to the
    /// language saved in player data, the Steam client language, and then the operating system
    /// language, and defaults to English for anything unmapped. Only the saved-data branch goes
    /// through SetCurrentLanguage and so raises onLanguageChanged; the Steam and system branches
    /// assign currentLanguage directly. After the first read, every later call takes the cached
    /// branch.
    /// </summary>
    public static int LanguageID //1: Français // 0: English //2: Esp //3: Port
    {
        get
        {
            if (currentLanguage != AvailableLanguage.None)
                return (int)currentLanguage;
            else if (GameHandler._instance._playerData.language > -1)
            {
                // A saved value above -1 is cast straight to AvailableLanguage, so a saved 3, for
                // example, selects Português.
                SetCurrentLanguage((AvailableLanguage)GameHandler._instance._playerData.language);
                return (int)currentLanguage;
            }
            else if (!SteamManager.InstanceIsNull && SteamManager.Initialized)
            {
                // Maps Steam's language names: "latam" folds into Spanish, "brazilian" into
                // Portuguese, and any unlisted name falls to English.
                switch (SteamManager.Language)
                {
                    case "english":
                        currentLanguage = AvailableLanguage.English;
                        break;
                    case "french":
                        currentLanguage = AvailableLanguage.Français;
                        break;
                    case "spanish":
                        currentLanguage = AvailableLanguage.Español;
                        break;
                    case "latam":
                        currentLanguage = AvailableLanguage.Español;
                        break;
                    case "portuguese":
                        currentLanguage = AvailableLanguage.Português;
                        break;
                    case "brazilian":
                        currentLanguage = AvailableLanguage.Português;
                        break;
                    case "schinese":
                        currentLanguage = AvailableLanguage.中文;
                        break;
                    case "russian":
                        currentLanguage = AvailableLanguage.Pусский;
                        break;
                    default:
                        currentLanguage = AvailableLanguage.English;
                        break;
                }
                return (int)currentLanguage;
            }
            else
            {
                Debug.Log("LANGUAGE BASED ON SYSTEM");

                // Only simplified Chinese maps to 中文; any other system language, traditional
                // Chinese included, ends up as English.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        currentLanguage = AvailableLanguage.English;
                        break;
                    case SystemLanguage.French:
                        currentLanguage = AvailableLanguage.Français;
                        break;
                    case SystemLanguage.Spanish:
                        currentLanguage = AvailableLanguage.Español;
                        break;
                    case SystemLanguage.Portuguese:
                        currentLanguage = AvailableLanguage.Português;
                        break;
                    case SystemLanguage.ChineseSimplified:
                        currentLanguage = AvailableLanguage.中文;
                        break;
                    case SystemLanguage.Russian:
                        currentLanguage = AvailableLanguage.Pусский;
                        break;
                    default:
                        currentLanguage = AvailableLanguage.English;
                        break;
                }
                return (int)currentLanguage;
            }
        }
    }

    /// <summary>
    /// Splits the path on dots, e.g. "Translation.Menu.PLAY" becomes [Translation, Menu, PLAY]. The
    /// first part names a type, the middle parts name nested types, and the last part names a
    /// static field. An empty or unknown path returns null.
    /// </summary>
    public static TranslationElement GetTranslationFromPath(string name)
    {
        // Walks the string once, gathering characters until a dot or the last character closes a
        // part, so "Translation.Menu.PLAY" yields three parts; a trailing dot adds no empty final
        // part.
        List<string> result = new List<string>();

        string currentPart = string.Empty;
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if (c != '.')
                currentPart += c;

            if (c == '.' || i == name.Length - 1)
            {
                result.Add(currentPart);
                currentPart = string.Empty;
            }
        }
        if (result.Count > 0)
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and mscorlib, so the first part has to be a full type name from this
            // assembly, such as the namespace-less Translation.
            Type startType = Type.GetType(result[0]);
            if (startType == null)
            {
                Debug.LogError("Translation path is wrong, Start Type doesn't exist");
                return null;
            }
            // Each middle part steps one level into a public nested type. For a two-part path such
            // as "Translation.X" the loop does not run, and the field is read from the start type
            // itself. An unknown nested name makes startType null, and the null-conditional
            // carries that to the field check.
            for (int i = 1; i < result.Count - 1; i++)
            {
                startType = startType?.GetNestedType(result[i]);
            }

            var field = startType?.GetField(result[result.Count - 1]);
            if (field == null)
            {
                Debug.LogError("Property not found");
                return null;
            }

            // For a static field the instance argument is ignored; a matching field of another
            // type makes the cast throw instead of returning null.
            return (TranslationElement)field.GetValue(new object());
        }
        return null;
    }

    /// <summary>
    /// Each field below is reachable by a path such as Translation.Menu.QUIT or
    /// Translation.Settings.APPLY; the constructor arguments follow the English, French, Spanish,
    /// Portuguese, Chinese, Russian order of CONTENT.
    /// </summary>
    public class Menu
    {
        public static TranslationElement PLAY = new TranslationElement("Play", "Jouer", "Jugar", "Jogar", "开始游戏", "Играть");
        public static TranslationElement SETTINGS = new TranslationElement("Settings", "Réglages", "Ajustes", "Configurações", "设置", "Опции");
        public static TranslationElement CREDITS = new TranslationElement("Credits", "Crédits", "Créditos", "Créditos", "制作人员", "Авторы");
        public static TranslationElement QUIT = new TranslationElement("Quit", "Quitter", "Salir", "Sair", "退出", "Выйти");
    }

    public class General
    {
        public static TranslationElement TUTORIAL = new TranslationElement("Tutorial", "Tutoriel", "Tutorial", "Tutorial", "教程关卡", "Обучение");
        public static TranslationElement LEVEL = new TranslationElement("Level", "Niveau", "Nivel", "Nivel", "关卡", "Уровень");
        public static TranslationElement COMPLETE = new TranslationElement("Complete", "Accompli", "Completo", "Completo", "完成", "завершен");
        public static TranslationElement BACK = new TranslationElement("◄ Back", "◄ Retour", "◄ Atrás", "◄ Voltar", "◄ 后退", "◄ Назад");
    }

    public class Settings
    {
        public static TranslationElement SCREEN = new TranslationElement("Screen", "Ecran", "Pantalla", "Tela", "屏幕设置", "Экран");
        public static TranslationElement FULL_SCREEN = new TranslationElement("Full Screen", "Plein Ecran", "Pantalla Completa", "Tela Cheia", "全屏", "Полноэкранный режим");
        public static TranslationElement APPLY = new TranslationElement("Apply", "Appliquer", "Aplicar", "Aplique", "应用", "Применить");
        public static TranslationElement VOLUME = new TranslationElement("Volume", "Volume", "Volumen", "Volume", "音量设置", "Громкость");
        public static TranslationElement GENERAL = new TranslationElement("General", "Générale", "General", "Geral", "主音量", "Oбщий");
        public static TranslationElement MUSIC = new TranslationElement("Music", "Musique", "Música", "Música", "音乐音量", "Mузыка");
        public static TranslationElement SOUND_EFFECT = new TranslationElement("Sound Effects", "Effets Sonores", "Efectos De Sonido", "Efeitos Sonoros", "声音效果的音量", "Звуковые эффекты");
        public static TranslationElement CONTROLS = new TranslationElement("Controls", "Contrôles", "Controles", "Controles", "控制", "Управление");
        public static TranslationElement LEFT = new TranslationElement("Left", "Gauche", "Izquierda", "Esquerda", "向左", "Влево");
        public static TranslationElement RIGHT = new TranslationElement("Right", "Droite", "Derecho", "Certo", "向右", "Вправо");
        public static TranslationElement JUMP = new TranslationElement("Jump", "Sauter", "Saltar", "Saltar", "跳", "Прыжок");
        public static TranslationElement IN_GAME = new TranslationElement("In Game", "En Jeu", "En El Juego", "No Jogo", "游戏内设置", "В игре");
        public static TranslationElement SHOW_TIMER = new TranslationElement("Show Timer", "Montrer Temps", "Mostrar Tiempo", "Mostrar Tempo", "显示计时器", "Показывать таймер");
        public static TranslationElement SHOW_DEATH = new TranslationElement("Show Deaths", "Montrer Morts", "Mostrar Muerte", "Mostrar Morte", "显示死亡次数", "Показывать смерти");
        public static TranslationElement SHOW_COLLECTIBLES = new TranslationElement("Show Collectibles", "Montrer Collectibles", "Mostrar Coleccionables", "Mostrar Colecionáveis", "显示收藏品", "Показывать ноты");
        public static TranslationElement LANGUAGE = new TranslationElement("Language", "Langue", "Idioma", "língua", "语言", "Язык");
    }

    public class Credits
    {
        public static TranslationElement DEV_AND_PUB_BY = new TranslationElement("Developed & Published By", "Développé Et Publié Par", "Desarrollado y publicado por", "Desenvolvido e publicado por", "开发与发行", "Разработано и опубликовано");
    }
}

/// <summary>
/// Language picker: one label per language sits under _parent, with the selected one at the local
/// origin and the rest parked at _leftPos. Left and Right step _languageIndex with wraparound and
/// tween the outgoing and incoming labels, while the pending choice waits in language until Apply
/// commits it.
/// </summary>
public class TranslationUI : MonoBehaviour
{
    /// <summary>
    /// Pending selection; it can differ from the active language until Apply is called.
    /// </summary>
    AvailableLanguage language;
    AvailableLanguage[] _languages;
    /// <summary>
    /// Indexes both _languages and _languageElements, which are parallel: position i in each refers
    /// to the same language.
    /// </summary>
    public int _languageIndex;
    public Transform _parent;
    public GameObject _languageElementPrefab;
    public List<GameObject> _languageElements;
    public Transform _leftPos;
    public Transform _rightPos;
    /// <summary>
    /// Index of the label that slides out on the latest move; recomputed on every move.
    /// </summary>
    public int previousIndex;
    // Start is called before the first frame update
    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        // Enum.GetValues sorts by unsigned magnitude, so None (-1) comes last; once it is removed,
        // position i holds the language whose value is i, which keeps the label order in step with
        // CONTENT.
        var values = Enum.GetValues(typeof(AvailableLanguage));
        _languages = new AvailableLanguage[values.Length];
        values.CopyTo(_languages, 0);

        var list = new List<AvailableLanguage>(_languages);
        list.Remove(AvailableLanguage.None);
        _languages = list.ToArray();

        var options = new List<string>();
        for (int i = 0; i < _languages.Length; i++)
        {
            // The enum names themselves, such as Français or 中文, become the label texts, so each
            // language is shown in its own name.
            var option = _languages[i].ToString();
            options.Add(option);
        }
        CreateLanguageElements(options);
        SetUpElements();
    }

    public void CreateLanguageElements(List<string> options)
    {
        _languageElements = new List<GameObject>();
        for (int i = 0; i < options.Count; i++)
        {
            // The prefab needs a Text component on its root; labels are added in _languages order
            // so the two lists stay parallel.
            var elemToSpawn = Instantiate(_languageElementPrefab, _parent);
            elemToSpawn.name = options[i];
            var text = elemToSpawn.GetComponent<Text>();
            text.text = options[i];
            _languageElements.Add(elemToSpawn);
        }
    }

    public void SetUpElements()
    {
        // Reads LanguageID, which may resolve the language on first use, then centres the matching
        // label and parks every other label at _leftPos. The matching index also becomes the
        // pending selection, so pressing Apply without moving re-applies the current language.
        for (int i = 0; i < _languageElements.Count; i++)
        {
            if (Translation.LanguageID == (int)_languages[i])
            {
                _languageElements[i].transform.localPosition = Vector3.zero;
                _languageIndex = i;
                SetLanguage(_languageIndex);
            }
            else
            {
                _languageElements[i].transform.position = _leftPos.position;
            }
        }
    }

    /// <summary>
    /// Runs after _languageIndex has already moved. The new label jumps to the side it enters from
    /// and slides to the centre over 0.3 seconds, while the label it replaces slides off to the
    /// opposite side. With six labels, Right from index 5 wraps to 0, so previousIndex is Repeat(0
    /// - 1, 6) = 5: label 5 moves to _leftPos as label 0 enters from _rightPos.
    /// </summary>
    public void PlaceLanguageElements(bool right)
    {
        for (int i = 0; i < _languageElements.Count; i++)
        {
            if (i == _languageIndex)
            {
                _languageElements[i].transform.position = right ? _rightPos.position : _leftPos.position;
                _languageElements[i].transform.DOLocalMove(Vector3.zero, 0.3f).Play();
            }
            else
            {
                // Mathf.Repeat wraps in both directions: Left from index 0 wraps to 5, which gives
                // Repeat(6, 6) = 0.
                previousIndex = (int)Mathf.Repeat(_languageIndex + (right ? -1 : 1), _languageElements.Count);
                _languageElements[previousIndex].transform.DOMove(!right ? _rightPos.position : _leftPos.position, 0.3f).Play();
            }
        }

        // Only records the pending choice; the game language changes when Apply runs.
        SetLanguage(_languageIndex);
    }

    /// <summary>
    /// Steps back with wraparound, from 0 to Count - 1, and slides the new label in from the left.
    /// </summary>
    public void Left()
    {
        _languageIndex--;
        if (_languageIndex < 0)
            _languageIndex = _languageElements.Count - 1;
        PlaceLanguageElements(false);
    }
    public void Right()
    {
        _languageIndex++;
        if (_languageIndex >= _languageElements.Count)
            _languageIndex = 0;
        PlaceLanguageElements(true);
    }

    /// <summary>
    /// Leaves the game language unchanged; it only records which language Apply will commit.
    /// </summary>
    public void SetLanguage(int index)
    {
        language = _languages[index];

    }

    public void Apply()
    {
        // Commits the pending language, which raises onLanguageChanged so that every Translator
        // refreshes.
        Translation.SetCurrentLanguage(language);
    }
}

/// <summary>
/// Keeps a Text component in the current language by resolving _path, a dotted path in the form
/// GetTranslationFromPath takes.
/// </summary>
public class Translator : MonoBehaviour
{
    public bool _upperCase;
    public string _content;

    public string _path = "Translation.Menu.PLAY";

    private Text _text;

    /// <summary>
    /// Translate runs once immediately and then on every language change, so the label is right
    /// even if the language was resolved before this object started.
    /// </summary>
    void Start()
    {
        _text = GetComponent<Text>();
        Translate();
        Translation.onLanguageChanged += Translate;
    }

    [ContextMenu("Test")]
    public void Translate()
    {
        // An unknown path yields null, which clears the text rather than leaving the old string;
        // when this runs from the context menu before Start, _text is unset and only _content
        // changes.
        _content = Translation.GetTranslationFromPath(_path)?.VALUE(_upperCase);
        if (_text)
            _text.text = _content;
    }

    /// <summary>
    /// Unsubscribing is needed because the static event would otherwise keep calling Translate on a
    /// destroyed component.
    /// </summary>
    public void OnDestroy()
    {
        Translation.onLanguageChanged -= Translate;
    }
}
