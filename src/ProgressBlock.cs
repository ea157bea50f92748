/*
 * Progress-bar block that swaps its renderer's material between active and disabled materials and
 * records which one it has. It starts disabled in Start. It compares by world y position, so
 * sorting a list of blocks orders them bottom to top.
 */
using System;
using UnityEngine;

public class ProgressBlock : MonoBehaviour, IComparable<ProgressBlock>
{
    public Material m_Material_Active;
    public Material m_Material_Disabled;

    private bool m_IsDisabled;

    // Use this for initialization
    void Start()
    {
        SetDisabled();
    }

    /// <summary>
    /// Ascending y, so a block with lower world y sorts before a higher one.
    /// </summary>
    public int CompareTo(ProgressBlock other)
    {
        Vector3 myPos = this.transform.position;
        return myPos.y.CompareTo(other.transform.position.y);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetActive()
    {
        this.GetComponent<Renderer>().material = m_Material_Active;
        m_IsDisabled = false;
    }

    public void SetDisabled()
    {
        this.GetComponent<Renderer>().material = m_Material_Disabled;
        m_IsDisabled = true;
    }

    public bool IsDisabled
    {
        get { return m_IsDisabled; }
    }
}
