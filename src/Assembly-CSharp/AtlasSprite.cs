/*
 * Gives an object its sprite by assigning a mesh named in an atlas's XML data file. The atlas is
 * identified by the name of the material's main texture. Parsed documents and loaded meshes are
 * cached in static dictionaries shared by all instances, keyed by atlas name and by atlas name
 * plus sprite name. SetAtlas swaps the material, and ApplyMesh resolves and assigns the mesh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class AtlasSprite : MonoBehaviour
{
	#region variables

    public static string mAssetFolder = "Resources/Atlases";

    public string m_SpriteName;

    private Material m_Material;
    private MeshRenderer m_MeshRenderer;
    private MeshFilter m_MeshFilter;
    private static Dictionary<string, Mesh> mLoadedMeshes = new Dictionary<string, Mesh>();
    private static Dictionary<string, XmlDocument> mDocDataFiles = new Dictionary<string, XmlDocument>();

    private string m_AtlasName;

	#endregion 

    #region private methods

    private void Awake()
    {
        m_MeshRenderer = GetComponent<MeshRenderer>();
        m_MeshFilter = GetComponent<MeshFilter>();
        m_Material = m_MeshRenderer.sharedMaterial;
        m_AtlasName = m_Material.mainTexture.name;
        GetDoc(m_AtlasName);//preload as requeired.
    }

    private static XmlDocument GetDoc(string atlasName)
    {
        XmlDocument result = null;

        // A failed load is cached too, as an empty document with no DocumentElement, so a missing
        // data file is loaded and logged only once per atlas name.
        if (!mDocDataFiles.TryGetValue(atlasName, out result))
        {
            result = AtlasSprite.GetAtlasDataFileForName(atlasName);
            mDocDataFiles.Add(atlasName, result);
        }

        return result;
    }

    public void SetAtlas(string atlasName)
    {
        Material atlasMaterial = GetAtlasMaterialForName(atlasName);
        if (atlasMaterial != null)
        {
            if (m_MeshRenderer == null)
            {
                m_MeshRenderer = GetComponent<MeshRenderer>();
            }

            m_MeshRenderer.sharedMaterial = atlasMaterial;

            // SetAtlas does not reassign the mesh, so call ApplyMesh afterwards for the new atlas
            // to show. If the material cannot be loaded, nothing changes.
            if (m_AtlasName != m_MeshRenderer.sharedMaterial.mainTexture.name)
            {
                m_AtlasName = m_MeshRenderer.sharedMaterial.mainTexture.name;
                GetDoc(m_AtlasName);
            }
        }
    }

    public void ApplyMesh(string spriteName)
    {
        m_SpriteName = spriteName;
        ApplyMesh();
    }

    public void ApplyMesh()
    {
        if (m_MeshRenderer == null)
        {
            m_MeshRenderer = GetComponent<MeshRenderer>();
        }

        if (m_MeshFilter == null)
        {
            m_MeshFilter = GetComponent<MeshFilter>();
        }

        // Falls back to the material name when the atlas name is still empty, for example because
        // Awake has not run yet.
        if (string.IsNullOrEmpty(m_AtlasName))
        {
            m_AtlasName = m_MeshRenderer.sharedMaterial.name;
        }

        Mesh mesh = null;
        // The key is a plain concatenation: atlas "UI" with sprite "Btn" gives "UIBtn".
        string meshKey = m_AtlasName + m_SpriteName;
        if (mLoadedMeshes.TryGetValue(meshKey, out mesh))
        {
            m_MeshFilter.sharedMesh = mesh;
            return;
        }

        XmlDocument xmlFile = GetDoc(m_AtlasName);
        if (xmlFile != null && xmlFile.DocumentElement != null)
        {
            if (xmlFile.DocumentElement.SelectSingleNode("Sprite[@Name='" + m_SpriteName + "']") != null)
            {
                string assetPath = xmlFile.DocumentElement.SelectSingleNode("Sprite[@Name='" + m_SpriteName + "']").Attributes["Mesh"].Value;
                // Turns the asset path into a Resources path.
                // "Assets\Resources\Atlases\UI\Btn.asset" becomes
                // "Assets\Resources\Atlases\UI\Btn", then "Assets/Resources/Atlases/UI/Btn", then
                // "Atlases/UI/Btn". The value needs a '.', because otherwise LastIndexOf returns
                // -1 and Substring throws.
                assetPath = assetPath.Substring(0, assetPath.LastIndexOf("."));
                assetPath = assetPath.Replace("\\", "/");
                assetPath = assetPath.Replace("Assets/Resources/", string.Empty);
                
                mesh = Resources.Load(assetPath) as Mesh;
                if (mesh != null)
                {
                    m_MeshFilter.sharedMesh = mesh;
                    // Only successful loads are cached, so a missing mesh is retried and logged on
                    // every call.
                    mLoadedMeshes.Add(meshKey, mesh);
                }
                else
                {
                    Debug.LogError("Failed to load mesh '" + assetPath + "'");
                }
            }
            else
            {
                Debug.LogError("Could not find m_SpriteName '" + m_SpriteName + "'");
            }
        }
        else
        {
            Debug.LogError("Failed to load data for '" + m_AtlasName + "'");
        }
    }

	private void Start ()
	{
	}

    private void Update()
    {
    }


    #endregion

    #region public static methods

    public static XmlDocument GetAtlasDataFileForName(string atlasName)
    {
        XmlDocument result = new XmlDocument();

        // For atlas "UI", the path "Resources/Atlases/UI/UI_Data" loses "Resources/" and becomes
        // "Atlases/UI/UI_Data". A missing asset yields an empty document rather than null.
        string assetPath = mAssetFolder + "/" + atlasName + "/" + atlasName + "_Data";
        assetPath = assetPath.Replace("\\", "/");
        assetPath = assetPath.Replace("Resources/", string.Empty);
        TextAsset xmlFile = Resources.Load(assetPath) as TextAsset;
        if (xmlFile != null)
        {
            result.LoadXml(xmlFile.text);
        }
        else
        {
            Debug.LogError("xmlFile '" + assetPath + "' is null");
        }

        return result;
    }

    public static Material GetAtlasMaterialForName(string atlasName)
    {
        // Uses the same path scheme without the suffix, giving "Atlases/UI/UI". It returns null if
        // the asset is missing or is not a Material.
        string assetPath = mAssetFolder + "/" + atlasName + "/" + atlasName;
        assetPath = assetPath.Replace("\\", "/");
        assetPath = assetPath.Replace("Resources/", string.Empty);
        return Resources.Load(assetPath) as Material;
    }

    #endregion
}
