using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using TMPro;

/// <summary>
/// Start reads both required components from this GameObject, along with its CanvasGroup.
/// </summary>
[RequireComponent(typeof(ShowOrHideCanvasGroup))]
[RequireComponent(typeof(SaveLoadFunctions))]
public class NewOrEditPatientPopUpHandler : MonoBehaviour
{
    [Header("Elements to assign outside the Prefab")]
    [SerializeField]
    private GameObject MainPatientSettingsCanvas;
    [SerializeField]
    private TabStrip MainPatientSettingsCanvasTabStrip;
    
    [Header("Elements to assign inside the Prefab")]
    [SerializeField]
    private TMP_InputField nameInputField;
    [SerializeField]
    private Text pleaseEnterNameText;
    [SerializeField]
    private GameObject AttentionFrameAroundInputField;
    
    //objects required in the script
    private CanvasGroup thisCanvasGroup;
    private ShowOrHideCanvasGroup showOrHideCanvasGroup;
    private SaveLoadFunctions saveLoadFunctions;
    private Manager manager;

    // Start is called before the first frame update
    void Start()
    {
        thisCanvasGroup = this.GetComponent<CanvasGroup>();
        showOrHideCanvasGroup = this.GetComponent<ShowOrHideCanvasGroup>();
        saveLoadFunctions = this.GetComponent<SaveLoadFunctions>();
        manager = Manager.Instance;
	}

	// this function is called when the "Cancel" button is clicked. It hides the "PleaseEnterNameCard" and any red indicators
	// on empty input fields surrounding the canvas. Then, it calls the save load functions routine to rever the changes to the
	// player settings internal variables.
	public void CancelButtonHandler()
    {
        AttentionFrameAroundInputField.SetActive(false);
        pleaseEnterNameText.gameObject.SetActive(false);
        showOrHideCanvasGroup.HideCanvasGroup(thisCanvasGroup);
        saveLoadFunctions.DiscardPlayerChanges();
    }

	// this function is called, when the user wants to apply the changes he made in an existing patient file. If the changes have
	// been applied, the "showOrHideCanvasGroup.HideCanvasGroup" will apply the changes in the Player Settings tab strip to the
	// Player saved Variables. After that, the TherapySetting, the feedbackSettings and all further settings are also saved in the 
	// player file and the new values are loaded to temporary variables in the player, containing their historical statistical data
	// in one struct.
	public void ConfirmPatientEditButtonHandler()
    {
        // Only an empty string is rejected; text made only of spaces still counts as a name.
        if(nameInputField.text.Length > 0)
        {
            AttentionFrameAroundInputField.SetActive(false);
            pleaseEnterNameText.gameObject.SetActive(false);
            showOrHideCanvasGroup.HideCanvasGroup(thisCanvasGroup);
            // The player is saved before the tab switch, the tracking reset and the reload of the
            // last session, so those steps act on the stored record.
            saveLoadFunctions.SavePlayer();
            MainPatientSettingsCanvasTabStrip.PickTab(1);
            manager.ResetTrackingForOneSecond();
            saveLoadFunctions.LoadLastSession();
        }
        else
        {
            // Without a name the pop-up stays open and the red frame and the hint show until a
            // name is entered and confirmed or the pop-up is cancelled.
            AttentionFrameAroundInputField.SetActive(true);
            pleaseEnterNameText.gameObject.SetActive(true);
            Debug.LogWarning("No Name entered");
        }
    }

	// this function is called, when the user has entered a name in the string input field and then clicks "Create Patient".
	// This will hide the card to the left and the pleaseEnterNameText Text and the red frame around input field in case
	// they were shown. Then a new player will be created and saved.

	// After this procedure, the TherapySetting, the feedbackSettings and all further settings are also saved in the 
	// player file and the new values are loaded to temporary variables in the player, containing their historical statistical data
	// in one struct.
	public void CreateNewPatientButtonHandler()
    {
        if (nameInputField.text.Length > 0)
        {
            AttentionFrameAroundInputField.SetActive(false);
            pleaseEnterNameText.gameObject.SetActive(false);
            showOrHideCanvasGroup.HideCanvasGroup(thisCanvasGroup);
            saveLoadFunctions.SavePlayer();
            MainPatientSettingsCanvasTabStrip.PickTab(1);
            // Unlike the edit path, creating a patient also closes the main settings canvas and
            // loads no last session.
            MainPatientSettingsCanvas.SetActive(false);
            manager.ResetTrackingForOneSecond();
        }
        else
        {
            AttentionFrameAroundInputField.SetActive(true);
            pleaseEnterNameText.gameObject.SetActive(true);
            Debug.LogWarning("No Name entered");
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
