/*
 * Reads and writes text through the tk2dTextMesh on the same object.
 */
using UnityEngine;

public class OutlineTextmesh : MonoBehaviour
{
	public string text
	{
		get { return GetComponent<tk2dTextMesh>().text; }
		set { GetComponent<tk2dTextMesh>().text = value; }
	}
}
