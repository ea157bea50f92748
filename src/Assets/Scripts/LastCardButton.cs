/*
 * Shows one colored button of the Last Card pattern. When pressed, it reports its color to the
 * local player and plays a correct or incorrect sound based on the returned result. The local
 * player is looked up lazily in Update and shared by every button through a static field, so
 * presses before it is found are ignored. ExecuteInEditMode makes Start and Update run in the
 * editor too, so the material follows m_ButtonColor there as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LastCardButton : MonoBehaviour
{
	#region Nested Types:

	public enum ButtonColor {Red, Green, Blue, Yellow, None};

	#endregion

	#region Public Vars:

	public ButtonColor 		m_ButtonColor = ButtonColor.Red;
	
	public	Material		m_Material_Red;
	public	Material		m_Material_Blue;
	public	Material		m_Material_Green;
	public	Material		m_Material_Yellow;

	public	GameObject		m_GreenCheck;
	public	GameObject		m_RedX;

	public	AudioClip		m_Audio_PressCorrect;
	public	AudioClip		m_Audio_PressIncorrect;

	#endregion

	#region Private Variables:

	private MeshRenderer	m_MeshRenderer;

	private static	Player	mLocalPlayer;

	private	Clickable3DObject 	m_Clickable3DObject;

	#endregion


	#region Awake 
	void Awake ()
	{
		m_MeshRenderer = GetComponent<MeshRenderer>();
		m_Clickable3DObject = GetComponent<Clickable3DObject> ();
		if (m_Clickable3DObject != null) {
			// The handler is removed in OnDestroy so a destroyed button no longer stays subscribed
			// to the event.
			m_Clickable3DObject.OnMousePressed += m_Clickable3DObject_OnMousePressed;
		}
	}

	void OnDestroy()
	{
		if (m_Clickable3DObject != null) {
			m_Clickable3DObject.OnMousePressed -= m_Clickable3DObject_OnMousePressed;
		}
	}

	private void m_Clickable3DObject_OnMousePressed (object sender, int fingerID)
	{
		if (mLocalPlayer != null) {
			// Results other than Correct and Incorrect play no sound.
			switch(mLocalPlayer.AddButtonColor(m_ButtonColor)) {
			case Player.ButtonResult.Correct:
				Audio_PlayPress(true);
				break;
			case Player.ButtonResult.Incorrect:
				Audio_PlayPress(false);
				break;
			}
		}
	}


	#endregion

	#region Start
	void Start ()
	{
		//Reset a few things:
		ApplyMaterialForColor ();
		HideIcons ();
	}

	public void HideIcons() {
		ToggleGreenCheck (false);
		ToggleRedX (false);
	}
	public void ToggleGreenCheck(bool Show) 
	{
		if (m_GreenCheck != null) {
			m_GreenCheck.SetActive (Show);
		}
	}
	public void ToggleRedX(bool Show)
	{
		if (m_RedX != null) {
			m_RedX.SetActive (Show);
		}
	}
	#endregion

	#region Update
	void Update ()
	{
		if (mLocalPlayer == null) {
			// Retries every frame until a player exists at the bottom seat.
			Globals.GetPlayerForPosition(Globals.CardPosition.Player_Bottom, out mLocalPlayer);
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Sets the color of our button and applies the matching material.
	/// </summary>
	public void SetColor(ButtonColor buttonColor)
	{
		m_ButtonColor = buttonColor;
		ApplyMaterialForColor ();
	}

	/// <summary>
	/// Uses sharedMaterial, so no per-button copy is made; None leaves the current material in
	/// place.
	/// </summary>
	public void ApplyMaterialForColor()
	{
		//Switch out our material:
		switch(m_ButtonColor)
		{
		case ButtonColor.Blue:		m_MeshRenderer.sharedMaterial = m_Material_Blue;	break;
		case ButtonColor.Green:		m_MeshRenderer.sharedMaterial = m_Material_Green;	break;
		case ButtonColor.Red:		m_MeshRenderer.sharedMaterial = m_Material_Red;		break;
		case ButtonColor.Yellow:	m_MeshRenderer.sharedMaterial = m_Material_Yellow;	break;
		}
	}


	#endregion

	#region Private Methods:
	private void Audio_PlayPress(bool correct)
	{
		if (correct) {
			if(m_Audio_PressCorrect!=null && SoundOptionsScreen.mSoundEnabled)
			{
				AudioSource.PlayClipAtPoint (m_Audio_PressCorrect, transform.position);
			}
		}
		else
		{
			if (m_Audio_PressIncorrect != null && SoundOptionsScreen.mSoundEnabled)
			{
				AudioSource.PlayClipAtPoint (m_Audio_PressIncorrect, transform.position);
			}
		}
	}

	#endregion
}
