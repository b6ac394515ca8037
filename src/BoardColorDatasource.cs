/*
 * Holds inspector-set colours: GetColor returns the first with a matching id or null; GetRandom
 * returns any one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardColorDatasource : Fenlera.Singleton<BoardColorDatasource> {
	[SerializeField]
	private List<BoardColor> m_colors = new List<BoardColor>();

	public BoardColor GetColor(int id) {
		return m_colors.Find(color => color.id == id);
	}

	public BoardColor GetRandom() {
		return m_colors[Random.Range(0, m_colors.Count)];
	}
}
