/*
 * Each LateUpdate, moves this object to the main camera's position, taking the camera from the
 * RaceControllerMasterScript on the object tagged GameController, whose lookup is retried until
 * found.
 */
using UnityEngine;

public class CustomSkyBox : MonoBehaviour 
{
    protected GameObject gameController;
    public Camera attachedCamera;

	private void Start () 
    {
        gameController = null;
	}

    private void LateUpdate()
    {
        if (gameController == null)
        {
            gameController = GameObject.FindGameObjectWithTag("GameController");
        }
        if (gameController != null)
        {
            RaceControllerMasterScript rcms = gameController.GetComponent<RaceControllerMasterScript>();
            if (rcms != null)
            {
                // While the controller is found, this overwrites any Inspector-assigned camera
                // every frame.
                attachedCamera = rcms.dataBase.mainCamera;
            }
        }
        if (attachedCamera != null)
        {
            transform.position = attachedCamera.transform.position;
        }
    }
}
