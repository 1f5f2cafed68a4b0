/*
 * Drives the overlay UI shown while viewing a car. It exposes the overlay camera's visibility,
 * pins the UIRoot to a fixed height and sets the car name label. It leaves the car view from
 * either a back button or the Escape key. Awake wires the button to releaseBackButton by method
 * name as a string, so renaming that method stops the button from working.
 */
using UnityEngine;

public class ViewCarUIScript : MonoBehaviour
{
    [HideInInspector]
    public WebController    webController;

    public bool display
    {
        get
        {
            // Reads false when Awake found no child camera; the setter has no such check.
            return ( cameraUI != null ) ? cameraUI.enabled : false;
        }
        set
        {
            cameraUI.enabled = value;
        }
    }

    public int screenHeight
    {
        get
        {
            var root = gameObject.GetComponent< UIRoot >();
            return root.activeHeight;
        }
        set
        {
            var root = gameObject.GetComponent< UIRoot >();

            // Pins the root to one height: a value of 640 gives manual 640, minimum 639 and
            // maximum 641.
            root.manualHeight       = value;
            root.minimumHeight      = value - 1;
            root.maximumHeight      = value + 1;
        }
    }

    public string carName
    {
        get
        {
            var carNameLabel = carNameLabelObject.GetComponent< UILabel >();

            return ( carNameLabel != null ) ? carNameLabel.text : string.Empty;
        }
        set
        {
            var carNameLabel = carNameLabelObject.GetComponent< UILabel >();

            if  ( carNameLabel != null ) {
                carNameLabel.text = value;
            }
        }
    }

    //=========================================================================

    [SerializeField]
    private GameObject      buttonObject;       // 戻ると書かれた透明のボタンオブジェクト

    [SerializeField]
    private GameObject      carNameLabelObject;

    private Camera          cameraUI;

    //=========================================================================

    private void    releaseBackButton()
    {
        // Does nothing while hidden or before webController is assigned, so a stray Escape or
        // button release has no effect.
        if  ( display && ( webController != null ) ) {
            webController.PlaySE( WebController.SE.Cancel );
            webController.changeViewCarMode( false );
        }
    }

    //=========================================================================

    void    Update()
    {
        // Unity reports the Android back key as Escape, so both exit the view the same way.
        if  ( display && Input.GetKeyDown( KeyCode.Escape ) ) {
            releaseBackButton();
        }
    }

    void    Awake()
    {
        // Takes the first Camera found on this object or its children.
        cameraUI = gameObject.GetComponentInChildren< Camera >();

        if  ( buttonObject != null ) {
            var button = buttonObject.AddComponent< UIButtonMessage >();

            button.target       = gameObject;
            button.functionName = "releaseBackButton";
            button.trigger      = UIButtonMessage.Trigger.OnRelease;
        }
    }
}
