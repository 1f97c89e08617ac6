// Stand-in for Unity's Standard Assets image effects package: the depth of field camera effect, which is only switched on or off here.
namespace UnityStandardAssets.ImageEffects
{
	public class DepthOfField : UnityEngine.MonoBehaviour
	{
	}
}
