/*
 * Lists the box products the store shows, in the order StoreView lays them out from top to bottom.
 */
using UnityEngine;

[CreateAssetMenu]
public class StoreProducts : ScriptableObject
{
	[SerializeField] private BoxIAP[] m_boxProducts;

	public BoxIAP[] GetBoxProducts()
	{
		return m_boxProducts;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
