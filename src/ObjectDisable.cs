/*
 * Deactivates the GameObject this component is on when DisableGameObject is called.
 */
using UnityEngine;

public class ObjectDisable : MonoBehaviour 
{
    public void DisableGameObject()
    {
        gameObject.SetActive(false);
    }
}
