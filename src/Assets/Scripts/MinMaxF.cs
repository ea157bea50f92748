/// <summary>
/// A serializable float range; the constructor stores min and max as given.
/// </summary>
[System.Serializable]
public class MinMaxF
{
    public float m_Min;
    public float m_Max;

    public MinMaxF(float min, float max)
    {
        m_Min = min;
        m_Max = max;
    }
}
