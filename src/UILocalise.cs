/*
 * Translates the key of an attached Text through the string table, optionally upper-casing the
 * result, and supplies static lookups used across the UI. When Key is empty, the Text's current
 * content becomes the key. The extension sets a Text by key when it carries this component, or as
 * plain text when it does not.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

[ExecuteInEditMode]
public class UILocalise : MonoBehaviour
{
	public string	Key;
    public bool     ForceUpper;
    public bool     Auto = true;

    private bool    m_started = false;

    void OnEnable()
    {
        // On the first enable OnEnable runs before Start, so Start does the first translation and
        // this flag limits OnEnable to later re-enables.
        if (m_started)
        {
            if (Auto)
                OnLocalize();
        }
    }

   
	void Start () 
    {
        if (Auto)
        {
            m_started = true;
		    OnLocalize();
        }
	}

	public virtual string Value
	{
		set
		{
			// Empty translations are ignored, which leaves the existing text in place.
			if (!string.IsNullOrEmpty(value))
            {
				Text textField = GetComponent<Text>();

				if (textField != null)
                {
                    if (ForceUpper)
                        textField.text = value.ToUpper();
                    else
                        textField.text = value;
                }
			}

        }
    }
		

    public void OnLocalize()
    {
        if (string.IsNullOrEmpty(Key))
        {
            Text textField = GetComponent<Text>();

            if (textField != null)
            {
                // The captured key is kept, so later calls translate the same key rather than the
                // already translated text.
                Key = textField.text;
            }
        }

        StringTableData stringTable = Database.Instance.GetData<StringTableData>();
   
        if (!string.IsNullOrEmpty(Key))
        {
            Value = stringTable.Translate(Key);
        }
    }

    public static string GetLocalizedString(string key)
    {
        StringTableData stringTable = Database.Instance.GetData<StringTableData>();
        return !string.IsNullOrEmpty(key) ? stringTable.Translate(key) : string.Empty;
    }

    public static string GetLocalizedString(string key, params object[] parameters)
    {
        StringTableData stringTable = Database.Instance.GetData<StringTableData>();
        return !string.IsNullOrEmpty(key) ? stringTable.TranslateWithParameter(key, parameters) : string.Empty;
    }
}

public static class UILocaliseExtensions
{
    public static void SetText(this Text textField, string text)
    {
        UILocalise loc = textField.GetComponent<UILocalise>();
        if (loc != null)
        {
            loc.Key = text;
            loc.OnLocalize();
        }
        else
        {
            textField.text = text;
        }
    }
}
