/*
 * Holds the tunable growth settings for each branch level of a bonsai: curves sampled against
 * growth progress, plus fixed integer limits, branch seeding values and a bounding rectangle.
 * Evaluate(t) samples every curve at one progress value into cached fields, and the properties
 * return those cached values, so anything read before the first Evaluate is zero. BonsaiGrowthData
 * is an asset with one entry per branch level, which the simulator indexes by branch depth.
 */
using UnityEngine;

[System.Serializable]
public class BranchLevelGrowthData {
	[SerializeField]
	AnimationCurve m_growthRateCurve;
	[SerializeField]
	AnimationCurve m_targetNodeDistanceCurve;
	[SerializeField]
	AnimationCurve m_thickeningRateCurve;
	[SerializeField]
	AnimationCurve m_growthJitterCurve;
	[SerializeField]
	AnimationCurve m_searchForLightCurve;
	[SerializeField]
	AnimationCurve m_insertNodeRateCurve;
	[SerializeField]
	AnimationCurve m_zBiasCurve;

	[SerializeField]
	int m_maxLength=10;

	[SerializeField]
	int m_branches = 3;
	/// <summary>
	/// BranchCenter and BranchRange decide where child branches are seeded. Indices are drawn from
	/// the center minus half the range up to, but not including, the center plus half the range,
	/// using integer halves.
	/// </summary>
	[SerializeField]
	int m_branchCenter = 5;
	[SerializeField]
	int m_branchRange = 5;
	[SerializeField]
	bool m_splits;

	/// <summary>
	/// The default spans x from -2.5 to 2.5 and y from 0 to 10. The simulator steers branch tips
	/// back inside it in x and y only.
	/// </summary>
	[SerializeField]
	Rect m_bounding = new Rect(-2.5f, 0f, 5f, 10f);

	/// <summary>
	/// Cached curve samples; they change only when Evaluate is called.
	/// </summary>
	float m_growthRate;
	float m_targetNodeDistance;
	float m_branchRate;
	float m_thickeningRate;
	float m_growthJitter;
	float m_searchForLight;
	float m_insertNodeRate;
	float m_zBias;

	public GameObject modelPrefab;

	public void Evaluate(float t) {
		m_growthRate = m_growthRateCurve.Evaluate(t);
		m_targetNodeDistance = m_targetNodeDistanceCurve.Evaluate(t);
		m_thickeningRate = m_thickeningRateCurve.Evaluate(t);
		m_growthJitter = m_growthJitterCurve.Evaluate(t);
		m_searchForLight = m_searchForLightCurve.Evaluate(t);
		m_zBias = m_zBiasCurve.Evaluate(t);
		m_insertNodeRate = m_insertNodeRateCurve.Evaluate(t);
	}

	public float GrowthRate {
		get {
			return m_growthRate;
		}
	}

	public float TargetNodeDistance {
		get {
			return m_targetNodeDistance;
		}
	}

	public float GrowthJitter {
		get {
			return m_growthJitter;
		}
	}

	public float ThickeningRate {
		get {
			// Scaled down by 100, so a curve value of 5 gives 0.05.
			return m_thickeningRate * 0.01f;
		}
	}

	public float SearchForLight {
		get {
			return m_searchForLight;
		}
	}

	public float InsertNodeRate {
		get {
			return m_insertNodeRate;
		}
	}

	public float ZBias {
		get {
			return m_zBias;
		}
	}

	public int MaxLength {
		get {
			return m_maxLength;
		}
	}

	public int Branches {
		get {
			return m_branches;
		}
	}

	public int BranchCenter {
		get {
			return m_branchCenter;
		}
	}

	public int BranchRange {
		get {
			return m_branchRange;
		}
	}

	public bool Splits {
		get {
			return m_splits;
		}
	}

	public Rect Bounding {
		get {
			return m_bounding;
		}
	}



}



[CreateAssetMenu]
public class BonsaiGrowthData : ScriptableObject {
	/// <summary>
	/// Indexed by branch depth; the simulator clamps deeper levels to the last entry.
	/// </summary>
	public BranchLevelGrowthData[] branchLevels;

	[SerializeField]
	public float m_growthRate;
	[SerializeField]
	public float m_targetNodeDistance;
	[SerializeField]
	public float m_branchRate;
	[SerializeField]
	public float m_thickeningRate;
	[SerializeField]
	public float m_growthJitter;
}
