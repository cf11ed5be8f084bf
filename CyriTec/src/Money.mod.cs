/*
 * Monetary amount with prefab; CompareTo orders ascending by value.
 */
using UnityEngine;

[System.Serializable]
public class Money : System.IComparable<Money> {
	public int value;
	public GameObject prefab;

	public int CompareTo ( Money other ) {
		return this.value.CompareTo( other.value );
	}
}
