/*
 * Keeps a static history of chat lines and rebuilds two text meshes on each AddLine. The newest
 * line goes in the yellow mesh and the earlier visible lines in the white one. Lines added while
 * no instance exists are dropped, because they are neither stored nor shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameChatLog : MonoBehaviour
{
    const int mMaxVisibleLines = 7;
    /// <summary>
    /// The initial capacity is 300; the list keeps every added line.
    /// </summary>
    static List<string> mLines = new List<string>( 300 );
    /// <summary>
    /// When true, the window shows mMaxVisibleLines + 3 lines instead of mMaxVisibleLines.
    /// </summary>
    static bool m_Expanded = false;

    public static GameChatLog mSelf;
    public TextMesh m_TextMesh_Yellow;
    public TextMesh m_TextMesh_White;

    void Awake()
    {
        mSelf = this;
    }

    void Start()
    {
        m_TextMesh_Yellow.text = string.Empty;
        m_TextMesh_White.text = string.Empty;
    }	

    void Update()
    {
    }

    public static void AddLine( string text )
    {
        if( mSelf != null )
        {
            mLines.Add( text );

            text = string.Empty;
            // Walks back from the newest line. With 12 lines and not expanded, i runs from 11 down
            // to 5, which is 7 lines, and stops when Count - i reaches 8.
            for( int i = mLines.Count-1; i >= 0; --i )
            {
                if( (mLines.Count - i) > ( m_Expanded ? (mMaxVisibleLines+3) : mMaxVisibleLines ) )
                    break;

                if( i == mLines.Count - 1 )
                {
                    mSelf.m_TextMesh_Yellow.text = mLines[i];
                    // The newest line's row in the white text is left blank so the older lines sit
                    // below the yellow line.
                    text += "\n";
                }
                else
                {
                    text += ( mLines[i] + "\n" );
                }
            }

            mSelf.m_TextMesh_White.text = text;
        }
    }
}
