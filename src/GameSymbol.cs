/*
 * Holds one symbol's renderer, animator, slot index and symbol index for GameController to read
 * and set.
 */
using UnityEngine;

public class GameSymbol : MonoBehaviour {

    [SerializeField]
    private SpriteRenderer renderer;

    [SerializeField]
    private Animator anim;

    /// <summary>
    /// The screen slot the symbol belongs to; GameController rewrites it when columns swap.
    /// </summary>
    [SerializeField]
    private int col;
    /// <summary>
    /// Picks the sprite and animator; equal values count as a match.
    /// </summary>
    private int symbolIndex;

    public int SymbolIndex {
        get {
            return symbolIndex;
        }
        set {
            symbolIndex = value;
        }
    }

    public Animator Anim {
        get {
            return anim;
        }
    }

    public int Col {
        get {
            return col;
        }
        set {
            col = value;
        }
    }

    public SpriteRenderer Renderer {
        get {
            return renderer;
        }
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
