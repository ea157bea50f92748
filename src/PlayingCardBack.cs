/*
 * Sets the card-back renderer's shared material to show one cell of the card texture, chosen by
 * m_cardIndex. Start applies PlayingCard's source rectangle for that index as the _MainTex offset
 * and scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayingCardBack : MonoBehaviour
{

    public bool m_IsDeckTop;
    
    [HideInInspector]
    public MeshRenderer m_MeshRenderer;

    public int m_cardIndex = 45;

    void Awake()
    {
        this.m_MeshRenderer = this.GetComponent<MeshRenderer>();
    }

    // Use this for initialization
    void Start()
    {
        Vector2 cardSize, cardOffset;
        PlayingCard.GetSourceRectForIndex(this.m_cardIndex, out cardSize, out cardOffset);

        // Changing sharedMaterial changes every renderer that uses this material. Under
        // ExecuteInEditMode this also runs in the editor.
        this.m_MeshRenderer.sharedMaterial.SetTextureOffset(@"_MainTex", cardOffset);
        this.m_MeshRenderer.sharedMaterial.SetTextureScale(@"_MainTex", cardSize);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
