/*
 * Keeps one scene-wide shield whose GameObject is switched on and off to raise or drop it, and the
 * shield starts disabled from Awake.
 */
using UnityEngine;

public class InputShield : MonoBehaviour
{
    // Variables
    protected static InputShield s_instance;

    // Properties
    public static InputShield Instance
    {
        get
        {
            if(s_instance == null)
            {
                // Used when the instance is asked for before Awake has run; logs an error and
                // returns null if no shield is found.
                s_instance = FindObjectOfType(typeof(InputShield)) as InputShield;
                
                if(s_instance == null)
                {
                    Debug.LogError("An instance of " + typeof(InputShield) + " is needed in the scene, but there is none.");
                }                
            }
            
            return s_instance;
        }
    }

    public bool IsEnabled
    {
        // Also false when a parent is inactive, even after Enable.
        get { return gameObject.activeInHierarchy; }
    }
    
    // Methods
    private void Awake()
    {
        if(s_instance == null)
        {
            s_instance = this;
        }
        
        Disable();
    }
    
    public void Enable()
    {   
        gameObject.SetActive(true);
    }

    public void Disable()
    {   
        gameObject.SetActive(false);
    }
}
