using Data;
using UnityEngine;

/// <summary>
/// Component to handle Localisation for text mesh pro components at runtime
/// </summary>
[ExecuteInEditMode]
public class UILocaliseTextMeshPro : UILocalise
{
    public override string Value
    {
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                TMPro.TextMeshProUGUI textField = GetComponent<TMPro.TextMeshProUGUI>();

                if (textField != null)
                {
                    textField.text = ForceUpper ? value.ToUpper() : value;
                }
            }

        }
    }
}
