// Stand-in for TextMeshPro (TMPro): a text component that holds its text.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text { get; set; }
	}
}
