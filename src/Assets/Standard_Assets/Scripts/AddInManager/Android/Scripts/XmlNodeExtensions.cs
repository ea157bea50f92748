/*
 * Extension methods that let any XmlNode read and write attributes through SharedCode's helpers;
 * SetAttributeValue passes None_AllowBlank as its condition.
 */
using System.Xml;

public static class XmlNodeExtensions
{
    public static string GetAttributeValue(this XmlNode node, string name)
    {
        return SharedCode.GetAttributeValue(node, name);
    }

    public static int GetAttributeValue_Int(this XmlNode node, string name)
    {
        return SharedCode.GetAttributeValue_Int(node, name);
    }

    public static void SetAttributeValue(this XmlNode node, string name, string value)
    {
        SharedCode.SetAttributeValue(node, name, value, SharedCode.SetAttributeCondition.None_AllowBlank);
    }
}
