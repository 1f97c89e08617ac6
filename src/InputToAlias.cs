using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputToAlias : MonoBehaviour
{
	public bool OpenKeyboardOnEnable = false;
	public Selectable SelectAfterEdit;

	public bool IsNameValid {get;set;}
	public string InputText
	{
		get
		{
			// With no input field this returns an empty string and setting it does nothing.
			return m_inputfield != null ? m_inputfield.text : string.Empty;
		}
		set
		{
			if ( m_inputfield != null )
			{
				// onValueChange listeners are muted during the write, so setting text from code
				// does not call OnInputChanged again.
				Utilities.DisableEventListeners(m_inputfield.onValueChange);
				m_inputfield.text = value;
				m_userText.text = value;
				Utilities.EnableEventListeners(m_inputfield.onValueChange);
			}
		}
	}


	public bool PrePopulate = true;
	private Text m_userText;
	private InputField m_inputfield;

	void Awake()
	{
		// Setup for popup
		m_inputfield = GetComponent<InputField>();
		m_userText = m_inputfield.textComponent;
	}

	void Start() 
	{
        if (this.OpenKeyboardOnEnable)
        {
            OpenKeyboard();
        }
	}

	void OnEnable() 
	{
		// Paired with the removal in OnDisable so a disabled field gets no login updates.
		FRPCubedManager.PCubedLoggedInEvent += UserLoggedIn;

		if ( PrePopulate && !string.IsNullOrEmpty(Profile.PlayerProfile.PCubed.Alias) ) 
		{
			InputText = Profile.PlayerProfile.PCubed.Alias;
			ValidateAlias();
		}
        
        // Start also opens the keyboard, so the first enable can open it twice.
        if (this.OpenKeyboardOnEnable)
        {
            OpenKeyboard();
        }
	}

	void OnDisable() 
	{
		FRPCubedManager.PCubedLoggedInEvent -= UserLoggedIn;
	}

	void UserLoggedIn() 
	{
		if ( !string.IsNullOrEmpty(Profile.PlayerProfile.PCubed.Alias) ) 
		{
			InputText = Profile.PlayerProfile.PCubed.Alias;
			ValidateAlias();
		}
	}

	public void OpenKeyboard() 
	{
		m_inputfield.ActivateInputField();
		m_inputfield.Select();
	}

	void ValidateAlias()
	{
		// Validate player alias
		string currentAliaseTxt = InputText;
		
		// remove extra spaces and blacklisted characters
		string sanitisedString = UserAlias.SanitiseAlias(currentAliaseTxt);
		// Writes back only when sanitising changed the text, which avoids needless resets.
		if(sanitisedString != currentAliaseTxt)
		{
			InputText = sanitisedString;
		}

		// A name is valid only if it is non-empty after sanitising.
		IsNameValid = !string.IsNullOrEmpty(InputText);

	}

	// These are called from the component itself when you add the events

	public void OnInputChanged()
	{
		ValidateAlias();
	}

	public void EndInput()
	{
		ValidateAlias();
		if( IsNameValid )
		{
			//If valid
			UserAlias.Instance.ChangeAlias(InputText);
		}
		else if (PrePopulate)
		{
			// If alias is invalid reset text field to profile alias on exit
			InputText = Profile.PlayerProfile.PCubed.Alias;
		}

		if ( SelectAfterEdit != null )
		{
			var eventSystem = EventSystem.current;
			//Added this if to ensure we do not skip buttons if we select using keyboard
			//Intermittant bug where we hit submit twice, skipping a menu item
			if ( !eventSystem.alreadySelecting )
			{
				//Need to reset selection to trigger UI event states
				eventSystem.SetSelectedGameObject(null);
				// Clearing first forces the target to go through its selection states again, even
				// when it is already selected.
				eventSystem.SetSelectedGameObject(SelectAfterEdit.gameObject);
			}
		}
	}
}
