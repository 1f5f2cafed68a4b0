/*
 * Deactivates its own object at load, then removes itself so it never runs again.
 */
using UnityEngine;

public class UIAwakeInactiveScript : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
        Destroy(this);
    }
}
