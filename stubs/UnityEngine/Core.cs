// Part of the stand-in for the Unity engine: the XML type name of the engine's curve, which
// XmlSerializer needs apart from Cyrotor.Unity.Framework.AnimationCurve when that class is loaded.
namespace UnityEngine
{
    [System.Xml.Serialization.XmlType("UnityEngineAnimationCurve")]
    public partial class AnimationCurve
    {
    }
}
