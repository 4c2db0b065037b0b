// Stand-in for Android.Util.IAttributeSet (Mono.Android): the attributes written on a layout XML element
// (Android.Views.AtributosXml reads them from the element).
using Android.Runtime;

namespace Android.Util
{
    /// <summary>
    /// Android's AttributeSet also has GetIdAttributeResourceValue and index overloads of
    /// GetAttributeUnsignedIntValue and GetAttributeListValue.
    /// </summary>
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string ClassAttribute { get; }
        string IdAttribute { get; }
        string PositionDescription { get; }
        int StyleAttribute { get; }
        string GetAttributeName(int index);
        string GetAttributeNamespace(int index);
        int GetAttributeNameResource(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string @namespace, string name);
        bool GetAttributeBooleanValue(string @namespace, string attribute, bool defaultValue);
        bool GetAttributeBooleanValue(int index, bool defaultValue);
        int GetAttributeIntValue(string @namespace, string attribute, int defaultValue);
        int GetAttributeIntValue(int index, int defaultValue);
        int GetAttributeUnsignedIntValue(string @namespace, string attribute, int defaultValue);
        float GetAttributeFloatValue(string @namespace, string attribute, float defaultValue);
        float GetAttributeFloatValue(int index, float defaultValue);
        int GetAttributeResourceValue(string @namespace, string attribute, int defaultValue);
        int GetAttributeResourceValue(int index, int defaultValue);
        int GetAttributeListValue(string @namespace, string attribute, string[] options, int defaultValue);
    }
}
