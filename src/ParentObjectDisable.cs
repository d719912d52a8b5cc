/*
 * Deactivates the parent of this component's GameObject, which must have a parent.
 */
using UnityEngine;

public class ParentObjectDisable : MonoBehaviour
{
    public void DisableParent()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
