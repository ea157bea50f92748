using static SharedCode.AddIns;
using UnityEngine;

public class GameLobbyUser : MonoBehaviour 
{
    public TextMesh m_UserName;

    [HideInInspector]
    public PhotonPlayer m_PhotonPlayer;

    [HideInInspector]
    public Transform m_Transform;

    private void Awake()
    {
        // Transform is cached for callers that move this entry.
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
        // A hidden entry holds no player reference from an earlier listing.
        m_PhotonPlayer = null;
    }
}
