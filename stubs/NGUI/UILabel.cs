// Stand-in for NGUI's label: it keeps its text, and draws nothing.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;
}
