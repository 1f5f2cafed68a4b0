using UnityEngine;

/// <summary>
/// Dont destroy on load behavior.
/// </summary>
public class DontDestroyOnLoadBehavior : MonoBehaviour {

    /// <summary>
    /// Awake this instance.
    /// </summary>
    public void Awake()
    {
        // Passing the component keeps its whole GameObject alive across scene loads.
        DontDestroyOnLoad(this);
    }
}
