/*
 * Holds one lobby row's caption text meshes, join button and listed room; the transform is cached
 * on Awake and the room reference is cleared whenever the row is disabled.
 */
using static SharedCode.AddIns;
using UnityEngine;

public class GameLobbyRow : MonoBehaviour 
{
    public TextMesh[] m_Captions;
    public Clickable3DObject m_Button_Join;

    [HideInInspector]
    public RoomInfo m_RoomInfo;
    [HideInInspector]
    public Transform m_Transform;

    private void Awake()
    {
        m_Transform = transform;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnDisable()
    {
        m_RoomInfo = null;
    }
}
