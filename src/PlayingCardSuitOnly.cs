/*
 * Shows or hides a single suit image. Show activates the object, then points the shared material's
 * _MainTex offset and scale at the texture region PlayingCard gives for the suit.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayingCardSuitOnly : MonoBehaviour
{
    private MeshRenderer m_MeshRenderer;

    void Awake()
    {
        this.m_MeshRenderer = this.GetComponent<MeshRenderer>();
    }

    void Start()
    {

    }

    public void Show(PlayingCard.Suit suit)
    {
        this.gameObject.SetActive(true);
        // The suit image comes from the Ace cell of that suit, with the extra true flag passed to
        // GetSourceRectIndex.
        int iSourceRectIndex = PlayingCard.GetSourceRectIndex(suit, PlayingCard.Rank.Ace, true);

        Vector2 cardSize, cardOffset;
        PlayingCard.GetSourceRectForIndex(iSourceRectIndex, out cardSize, out cardOffset);

        this.m_MeshRenderer.sharedMaterial.SetTextureOffset(@"_MainTex", cardOffset);
        this.m_MeshRenderer.sharedMaterial.SetTextureScale(@"_MainTex", cardSize);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
