/*
 * An asset that pairs a numeric id with an edge and front colour.
 */
using UnityEngine;

[CreateAssetMenu]
public class BoardColor : ScriptableObject {
	public int id;
	public Color edgeColor;
	public Color frontColor;
}
