/*
 * Shows one lobby row with a Photon player's name and avatar icon. SetPlayer sets the name, adding
 * a host tag. For the local signed-in player it publishes the avatar URL and ID as player custom
 * properties; for a remote player it starts downloading that URL. Update then polls the player's
 * avatarID until PlayerAvatarList.mIconPaths has a path for it, and loads that file once into the
 * icon material. OnDisable drops the player so RoomLobby can reuse the row.
 */
using UnityEngine;
using System.Collections;

public class RoomPlayer : MonoBehaviour
{
    public TextMesh m_UserName;
    public MeshRenderer m_Icon;
    /// <summary>
    /// Renderer.material gives this renderer its own copy, so setting a texture changes only this
    /// row's icon.
    /// </summary>
    private Material m_IconMaterial;

    [HideInInspector]
    public PhotonPlayer m_PhotonPlayer;
    [HideInInspector]
    public Transform m_Transform;

    private bool m_IconLoaded = false;


    private void Awake()
    {
        m_Transform = transform;
        m_IconMaterial = m_Icon.material;
    }

    public void SetPlayer(PhotonPlayer player)
    {
        m_PhotonPlayer = player;
        // Reset so Update loads the icon for the new player.
        m_IconLoaded = false;

        if (m_PhotonPlayer == null)
        {
            m_UserName.text = string.Empty;
        }
        else
        {
            m_UserName.text = m_PhotonPlayer.name + (m_PhotonPlayer.isMasterClient ? " (Host)" : string.Empty);

            if (m_PhotonPlayer.isLocal)
            {
                if (PlayGameServices.isSignedIn())
                {
                    ExitGames.Client.Photon.Hashtable Properties = m_PhotonPlayer.customProperties;
                    Properties["avatarUrl"] = LocalAvatar.self.Url;
                    Properties["avatarID"] = LocalAvatar.self.ID;
                    // Sets the local player's properties so that other clients can read the avatar
                    // through the player's customProperties.
                    m_PhotonPlayer.SetCustomProperties(Properties);
                }
            }
            else
            {
                ExitGames.Client.Photon.Hashtable Properties = m_PhotonPlayer.customProperties;
                if (Properties.ContainsKey("avatarUrl") && SharedCode.ParseString(Properties["avatarUrl"]) != string.Empty)
                {
                   // The ID passed here is the same property Update later looks up in
                   // PlayerAvatarList.mIconPaths.
                   WebInterface.mSelf.StartDownloadImageFromUri(SharedCode.ParseString(Properties["avatarUrl"]), SharedCode.ParseString(Properties["avatarID"]), true);
                }
            }
        }
    }

    private void Start()
    {

    }

    IEnumerator LoadTextureFromPath(string path)
    {
        WWW w = new WWW(path);
        yield return w;
        // A 4x4 placeholder; LoadImageIntoTexture replaces its size and contents with the loaded
        // image.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        w.LoadImageIntoTexture(tex);
        m_IconMaterial.SetTexture("_MainTex", tex);
    }

    private void Update()
    {
        if (m_PhotonPlayer != null && m_IconLoaded == false)
        {
            ExitGames.Client.Photon.Hashtable Properties = m_PhotonPlayer.customProperties;
            if (Properties.ContainsKey("avatarID") && SharedCode.ParseString(Properties["avatarID"]) != string.Empty)
            {
                string path = string.Empty;
                if (PlayerAvatarList.mIconPaths.TryGetValue(SharedCode.ParseString(Properties["avatarID"]), out path))
                {
                    // Set only after a path is found, so Update keeps polling every frame until
                    // then and then loads exactly once.
                    m_IconLoaded = true;
                    StartCoroutine(LoadTextureFromPath(path));
                }
            }
        }
    }

    private void OnDisable()
    {
        // A null player marks the row as free for RoomLobby's next refresh.
        m_PhotonPlayer = null;
    }
}
