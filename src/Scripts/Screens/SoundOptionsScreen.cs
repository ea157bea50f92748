/*
 * Binds the sound checkbox to the stored sound setting. The checkbox starts from that setting,
 * each toggle writes and saves it, and Back loads the GameOptions level.
 */
using UnityEngine;

public class SoundOptionsScreen : MonoBehaviour
{
    public Clickable3DCheckbox m_SoundCheckbox;
    public MainMenuButton m_BackButton;

    // The sound effects switch: the one stored setting, SharedCode.GameOptions.mSoundOn (SoundOn also stops and starts the music).
    public static bool mSoundEnabled
    {
        get
        {
            return SharedCode.GameOptions.mSoundOn;
        }
        set
        {
            SharedCode.GameOptions.SoundOn = value;
        }
    }

    void Start()
    {
        // The state is set before the handler is attached, so if SetChecked raises OnCheckChanged,
        // the starting state is not written and saved back.
        m_SoundCheckbox.SetChecked(mSoundEnabled);
        m_SoundCheckbox.OnCheckChanged += new Clickable3DCheckbox.OnCheckChanged_EventHandler(m_SoundCheckbox_OnCheckChanged);
        m_BackButton.ButtonClicked += new MainMenuButton.ButtonClicked_EventHandler(m_BackButton_ButtonClicked);
    }

    void m_SoundCheckbox_OnCheckChanged(object sender, bool checkedState)
    {
        mSoundEnabled = checkedState;
        if (checkedState)
        {
            MusicController.Play(MusicController.Clip.Menu);
        }
        // Saved on every toggle, so the choice persists even if the player leaves without pressing
        // Back.
        SharedCode.GameOptions.Save();
    }

    void m_BackButton_ButtonClicked(object sender, string caption)
    {
        Application.LoadLevel("GameOptions");
    }
}
