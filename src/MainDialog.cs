/*
 * A base dialog that counts open dialogs in a static counter shared by every subclass. Opening
 * shows the shared background, which is hidden only when the count drops to zero. Closing plays
 * "exit" instead of deactivating.
 */
using UnityEngine;

public class MainDialog : MonoBehaviour
{

    public static int _DIALOG_COUNT;

    public GameObject dailogBG;

    private Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public virtual void ShowDialog()
    {
        _DIALOG_COUNT++;
        dailogBG.SetActive(true);
        gameObject.SetActive(true);
    }

    public virtual void DismissDialog()
    {

        if (--_DIALOG_COUNT <= 0)
        {
            dailogBG.SetActive(false);
        }

        anim.SetTrigger("exit");
    }
}
