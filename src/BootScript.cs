/*
 * Loads the TitleLogo scene as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BootScript : MonoBehaviour
{
    private void Start()
    {
		SceneManager.LoadScene("TitleLogo");
    }
}
