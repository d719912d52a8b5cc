using UnityEngine;

/// <summary>
/// Sits on a column object. Col is the column slot it stands in; GameController swaps it when the
/// columns swap.
/// </summary>
public class ColController : MonoBehaviour {

    [SerializeField]
    private int col;

    public int Col {
        get {
            return col;
        }
        set {
            col = value;
        }
    }
}
