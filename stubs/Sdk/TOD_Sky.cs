// Stand-in for the Time of Day sky package (TOD_Sky): the sun's zenith angle, in degrees, as set.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
	public float SunZenith { get; set; }
}
