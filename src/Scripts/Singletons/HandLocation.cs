/*
 * Marks an anchor for a card position. Start caches the transform, hides the first mesh renderer,
 * shows the normal card back and registers the deck's anchor in a static field. ToggleCardBack
 * swaps between the normal and alternate backs and the outline, but only on the deck anchor and
 * only when the requested state differs.
 */
using UnityEngine;

public class HandLocation : MonoBehaviour
{
	private const bool mDebugging = false;

	/// <summary>
	/// Set in Start by the anchor whose position is Deck; a later deck anchor replaces it.
	/// </summary>
	public static HandLocation mDeck_HandLocation = null;

	public Globals.CardPosition m_CardPosition;
	
	public Transform m_LocalTransform;
	public PlayingCardBack m_PlayingCardBack;
	public PlayingCardBack m_PlayingCardBack_Alternate;
	public GameObject m_CardOutline;

	public MeshRenderer m_DebugArrow;
	private MeshRenderer meshRender;

	/// <summary>
	/// Starts true so that the ToggleCardBack(false) call in Start differs from it and actually
	/// applies the normal back.
	/// </summary>
	private bool m_showAlternate = true;

	void Awake()
	{
		m_DebugArrow.enabled = false;
	}

	// Use this for initialization
	void Start()
	{
		m_LocalTransform = transform;
		// GetComponentInChildren also searches this object itself and returns the first
		// MeshRenderer it finds, or null.
		meshRender = (MeshRenderer)gameObject.GetComponentInChildren(typeof(MeshRenderer));

		if(meshRender != null)
			meshRender.enabled = false;

        ToggleCardBack(false);

		if(m_CardPosition == Globals.CardPosition.Deck)
			mDeck_HandLocation = this;
    }

    public void ToggleCardBack(bool bShowAlternate)
    {
        if(m_CardPosition == Globals.CardPosition.Deck && m_showAlternate != bShowAlternate)
        {
            m_PlayingCardBack.GetComponent<Renderer>().enabled = !bShowAlternate;
            m_PlayingCardBack_Alternate.GetComponent<Renderer>().enabled = bShowAlternate;
            m_CardOutline.GetComponent<Renderer>().enabled = bShowAlternate;
            m_showAlternate = bShowAlternate;
        }
    }

	void OnGUI()
	{
	}
}
