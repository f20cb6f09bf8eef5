/*
 * Stores a float but displays it rounded with Mathf.RoundToInt, which rounds halves to even, so
 * 12.5 shows 12.
 */
using UnityEngine;

public class NumberLabel : MonoBehaviour
{
	[SerializeField] float number;

	public float Number
	{
		get { return number; }
		set
		{
			number = value;
			GetComponent<tk2dTextMesh>().text = Mathf.RoundToInt(value).ToString();
		}
	}
}
