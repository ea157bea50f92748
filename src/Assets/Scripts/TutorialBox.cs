/*
 * Drives a paged tutorial panel. The current page index selects which sprite animation is visible,
 * what the page counter reads, how each nav button is tinted, and the heading and body text. The
 * back and forward buttons' press events, hooked in Start, step the index by one through
 * IncrementPage, which clamps it to the animation array and then refreshes every view. Awake
 * publishes the instance in a static field so message boxes can call Init again after their own
 * Start clears the caption.
 */
using UnityEngine;

public class TutorialBox : MonoBehaviour {

	/// <summary>
	/// Its length sets the page count, and element i is shown for page i. The text switches below
	/// have entries for pages 0 to 18.
	/// </summary>
	public SpriteSheetAnimator[] m_SpriteSheetAnimations;
	/// <summary>
	/// Zero-based index into m_SpriteSheetAnimations, kept between 0 and Length-1 by IncrementPage.
	/// </summary>
	private int m_CurrentPage;
	/// <summary>
	/// Last awakened instance. TutorialMessageBox.Start uses it to call Init.
	/// </summary>
	public static TutorialBox mTutorialBox;
	public TutorialMessageBox m_TutorialHeaderBox;
	public TutorialMessageBox m_TutorialMessageBox;
	public Clickable3DObject m_NavForward;
	public Clickable3DObject m_NavBack;
	public Color m_NavButtonEnabled;
	public Color  m_NavButtonDisabled;
	public AudioClip m_AudioClip_OnPress;
	public TextMesh m_PageText;

	void Awake(){
		mTutorialBox = this;
	}

	// Use this for initialization
	void Start () {
		m_NavBack.OnMousePressed += m_NavBack_OnMousePressed;
		m_NavForward.OnMousePressed += m_NavForward_OnMousePressed;
        // Init runs here and again from each TutorialMessageBox.Start, which blanks its caption
        // first. Whichever Start runs last, the captions end up filled.
        Init();
	}

	/// <summary>
	/// Hides every page animation, then shows only the current one. Skipped when the array is null
	/// or empty.
	/// </summary>
	void TogglePages(){
		if(m_SpriteSheetAnimations != null && m_SpriteSheetAnimations.Length > 0){
			foreach(SpriteSheetAnimator anim in m_SpriteSheetAnimations){
				anim.gameObject.SetActive(false);
			}
			m_SpriteSheetAnimations[m_CurrentPage].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Refreshes all views for the current page without changing it.
	/// </summary>
	public void Init(){
		ToggleNavButtons();
		TogglePages();
		m_TutorialMessageBox.Caption = GetDescription();
		m_TutorialHeaderBox.Caption = GetHeading();
	}

	void m_NavBack_OnMousePressed (object sender, int fingerID)
	{
		// The press sound plays only when the page will actually change. The call below still runs
		// and clamps.
		if(m_CurrentPage > 0){
			Audio_PlayPress();
		}
		IncrementPage(-1);
	}

	void m_NavForward_OnMousePressed (object sender, int fingerID)
	{
		// Example with 19 pages while on page 18: 18 < 18 fails, so no sound plays, and
		// IncrementPage(1) moves to 19, then clamps back to 18.
		if(m_CurrentPage < m_SpriteSheetAnimations.Length-1){
			Audio_PlayPress();
		}
		IncrementPage(1);
	}

	/// <summary>
	/// Accepts any step, not just plus or minus one, because the result is clamped:
	/// IncrementPage(-5) from page 2 lands on 0. The refresh below runs even when the page did not
	/// move.
	/// </summary>
	public void IncrementPage(int amount){
		m_CurrentPage += amount;


		if(m_CurrentPage < 0){
			m_CurrentPage = 0;
		}
		else if(m_CurrentPage > m_SpriteSheetAnimations.Length-1){
			m_CurrentPage = m_SpriteSheetAnimations.Length-1;
		} 


		ToggleNavButtons();
		TogglePages();
		m_TutorialMessageBox.Caption = GetDescription();
		m_TutorialHeaderBox.Caption = GetHeading();
	}

	/// <summary>
	/// Plays a one-shot clip at the panel's position, only if a clip is assigned and
	/// SoundOptionsScreen.mSoundEnabled is set.
	/// </summary>
	public void Audio_PlayPress(){

		if(m_AudioClip_OnPress != null && SoundOptionsScreen.mSoundEnabled){
			AudioSource.PlayClipAtPoint(m_AudioClip_OnPress, transform.position);
		}
	}

	void ToggleNavButtons(){
		// Shows a one-based counter, so page index 0 of 19 reads "1 / 19".
		m_PageText.text = (m_CurrentPage+1) + " / " + (m_SpriteSheetAnimations.Length);
		// Back is tinted enabled only when there is an earlier page, and forward only when there
		// is a later one. The tint is the only cue, since presses at the ends are still handled.
		if(m_CurrentPage > 0){
			m_NavBack.GetComponent<Renderer>().material.color = m_NavButtonEnabled;
		} else {
			m_NavBack.GetComponent<Renderer>().material.color = m_NavButtonDisabled;
		}

		if(m_CurrentPage < m_SpriteSheetAnimations.Length-1){
			m_NavForward.GetComponent<Renderer>().material.color = m_NavButtonEnabled;
		} else {
			m_NavForward.GetComponent<Renderer>().material.color = m_NavButtonDisabled;
		}

	
		
	}

	/// <summary>
	/// Body text for the current page, with one case per index from 0 to 18 and explicit line
	/// breaks for the text mesh. Any other index yields an empty string, so pages beyond 18 show no
	/// text.
	/// </summary>
	string GetDescription(){
		switch(m_CurrentPage){
		case 0:
			return "Before the first round of every match the Dealer and direction\n" +
				"of play is determined by high carding.\n" +
				"The first player to receive the highest ranked card will be the dealer\n" +
				"and direction of play will be towards the dealers' neighbor with the\n" +
				"higher ranked card of the two.";
		case 1:
			return "On all subsequent rounds in a match, the Dealer is always the winner\n" +
				"of the previous round and the direction of play remains the same\n" +
				"as it was when the previous round ended.";
		case 2:
			return "Be the first player to get rid of all of your cards to win the round.\n" +
				"The point value of the cards in each players hand will be tallied up\n" +
				"at the end of each round and added to their match score.  When a player\n" +
				"wins 3 rounds the match is over.  The player with the least total number\n" +
				"of points at the end of the match wins the match.";
		case 3:
			return "Elimination has the same rules as Classic except you can also win by\n" +
				"eliminating every player at the table first.  Players are eliminated\n" +
				"anytime they are forced to draw penalty cards from a Joker, Two or Last\n" +
				"Card call.  Eliminated players may continue to call Last Card and\n" +
				"eliminate the remianing players until the round ends.";
		case 4:
			return "A card is playable if the card is Wild or if it matches the suit or rank\n" +
				"of the card at the top of the Pile.\n" +
				"Playable cards will appear white when it is your turn to play.\n" +
				"The current players turn is indicated by flashing yellow borders around\n" +
				"the current players' cards.";
		case 5:
			return "If you do not have a playable card a message will be displayed\n" +
				"above the Deck indicating that you must draw a card.\n" +
				"Tap the deck once to draw a card when this message appears.\n" +
				"If the drawn card is playable it can be played immediately.";
		case 6:
			return "Drag your finger horizontally across each card to view the card's\n" +
				"value and actions.\n" + 
				"Upon touching the screen the cards will be oriented evenly\n" +
				"to improve your ability select the appropriate card.";
		case 7:
			return "In order to play a card, hilite the desired card, drag the card up\n" +
				"to the center of the pile and then release it.\n" +
				"If you selected the wrong card then release it while the card\n" +
				"is not over the pile and it will return to your hand.";
		case 8:
			return "Each time you play a Joker you will be given the opportunity to choose\n" + 
				"the suit for the next player to play.\n" + 
				"Tap the desired card on the dialog pictured above in order to choose the\n" +
				"suit.  Choosing a suit that the next player does not have will prevent them\n" +
				"from playing a card so it is important to choose strategically.";
		case 9:
			return "When someone plays their second to last card a pattern of colors\n" +
				"and four colored buttons will be displayed as shown above.\n" +
				"The first player to enter the pattern by pressing the buttons\n" +
				"in the correct order will sucessfully call last card.";
		case 10:
			return "When the player who played their second to last card sucessfully\n" +
				"calls last card they are safe and their turn is over.\n" +
				"If another player called last card first then the player of the\n" +
				"second to last card is dealt two penalty cards and their turn is over.";
		case 11:
			return "Wild mode is achieved when a player accumulates three Bonus Blocks.\n" +
				"Bonus Blocks are the Red blocks located next to the players nametag and\n" +
				"are earned by Nuking other players with Two's and Jokers, or by calling\n" +
				"last card.  Bonus Blocks are lost anytime a player is dealt penatly cards.";
		case 12:
			return "When Wild Mode is active the players' nametag will set on fire\n" + 
				"and all cards in the players hand are Wild, meaning they can be\n" +
				"played on any card except for an active Two.";
		case 13:
			return "Aces can be played on a matching suit or another Ace.\n" +
				"The Ace will reverse the direction of play which can come in\n" +
				"handy to prevent a neighbor from playing their final card.";
		case 14:
			return "Jokers are wild and can be played on any card except for an active Two.\n" +
				"When a Joker is played the player in the direction of play will receive\n" +
				"Five penalty cards and lose their turn.  The player of the joker will also\n" +
				"be able to choose the starting suit for the next player.";
		case 15:
			return "Jacks are wild and can be played on any card except for an active Two.";
		case 16:
			return "Sevens skip the next players' turn.";
		case 17:
			return "Each time a Four is played the player is given a turn to play another card.\n" +
				"Fours can be played continuously until you run out of playable cards.\n" + 
				"If a players' second to last card is a Four the player will automatically\n" +
				"call last card skipping the pattern sequence.";
		case 18:
			return "When a Two is played it becomes active and will appear flashing Red.\n" +
				"While a Two is active, the next player must play a Two if they have one.\n" +
				"If they do not have a Two they will be given two penalty cards for\n" +
				"every active Two on the pile and lose their turn.";
		default: 
			return string.Empty;
		}
	}

	/// <summary>
	/// Heading text keyed by the same indexes as GetDescription. Both switches must stay in step
	/// with each other and with the order of m_SpriteSheetAnimations.
	/// </summary>
	string GetHeading(){
		switch(m_CurrentPage){
		case 0:
			return "High Carding For Dealer";
		case 1:
			return "High Carding (Continued)";
		case 2:
			return "Objective (Classic)";
		case 3:
			return "Objective (Elimination)";
		case 4:
			return "Playable Cards";
		case 5:
			return "Drawing";
		case 6:
			return "Hiliting and Selecting";
		case 7:
			return "Playing a Card";
		case 8:
			return "Choosing the Suit";
		case 9:
			return "Calling Last Card";
		case 10:
			return "Calling Last Card (Continued)";
		case 11:
			return "Wild Mode";
		case 12:
			return "Wild Mode (Continued)";
		case 13:
			return "Aces";
		case 14:
			return "Jokers";
		case 15:
			return "Jacks";
		case 16:
			return "Sevens";
		case 17:
			return "Fours";
		case 18:
			return "Twos";
		default: 
			return string.Empty;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
