// Part of the stand-in for the Unity engine: the blur image effect of its standard assets. A behaviour that the GUI
// switches on and off; it blurs nothing.
public partial class BlurEffect : UnityEngine.MonoBehaviour
{
}
