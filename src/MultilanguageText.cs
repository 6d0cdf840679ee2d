using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a language key's text in the Text beside it, in the interface language (an unknown key shows
/// the key itself). Without a key set, the Text's own text is the key. The text may hold {0}, {1}...
/// places, which SetLanguageParam fills; with no key at all the values are shown as they are.
/// </summary>
[RequireComponent(typeof(Text))]
public class MultilanguageText : MonoBehaviour
{
    public string key;

    private string[] _params;
    private bool _keyRead;

    /// <summary>
    /// The key, taken from the Text's own text the first time when none is set.
    /// </summary>
    private string Key
    {
        get
        {
            if (!_keyRead)
            {
                _keyRead = true;
                if (string.IsNullOrEmpty(key))
                {
                    key = GetComponent<Text>().text;
                }
            }
            return key;
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void Start()
    {
        Refresh();
    }

    public void SetLanguageParam(params string[] values)
    {
        _params = values;
        Refresh();
    }

    private void Refresh()
    {
        string text;
        if (string.IsNullOrEmpty(Key))
        {
            if (_params == null)
            {
                return;
            }
            text = string.Join(" ", _params);
        }
        else
        {
            if (GameController.Instance == null)
            {
                return;
            }
            text = GameController.Instance.GetLanguage(key);
            if (text == null)
            {
                return;
            }
        }

        GetComponent<Text>().text = _params != null && _params.Length > 0 && !string.IsNullOrEmpty(key) ? string.Format(text, _params) : text;
    }
}
