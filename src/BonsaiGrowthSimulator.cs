/*
 * Grows a bonsai branch tree over time by stepping a shared progress value and updating every
 * branch recursively. SetupWithBonsaiData seeds the trunk when the data has no branches yet. After
 * that, each StepSimulation advances the data's growth cursor, samples every level's curves at it,
 * and walks down from the trunk, thickening and extending each branch and spawning child branches
 * when a branch reaches one of its seeded node counts. The field t holds the current growth speed
 * and scales every change made during a step.
 */
using UnityEngine;

public class BonsaiGrowthSimulator : MonoBehaviour {
	[SerializeField]
	BonsaiGrowthData m_growthData;

	BonsaiData m_bonsaiData;
	float t;

	[SerializeField]
	bool test;

	public float growthSpeed =0.001f;

	void Start () {
	}

	public void SetupWithBonsaiData(BonsaiData bonsaiData) {
		m_bonsaiData = bonsaiData;

		// Only empty data is seeded; data that already has branches is kept as it is.
		if (m_bonsaiData.allBranches.Count == 0) {
			m_bonsaiData.Setup();

			BranchLevelGrowthData branchLevel = m_growthData.branchLevels[0];
			m_bonsaiData.trunk.seededBranchIndexes = new int[branchLevel.Branches];
			for(int i=0;i<branchLevel.Branches;i++) {
				// Random.Range on ints excludes its maximum: with center 5 and range 5 the halves
				// are 2, so each seed is 3, 4 or 5.
				m_bonsaiData.trunk.seededBranchIndexes[i] = Random.Range(branchLevel.BranchCenter - branchLevel.BranchRange/2, branchLevel.BranchCenter + branchLevel.BranchRange/2);
			}

			m_bonsaiData.trunk.growingDirection = new Vector3(0f, 1f, 0f);
		}
	}

	void FixedUpdate() {
		// Steps run from FixedUpdate only when the test flag is set; otherwise a caller must call
		// StepSimulation.
		if (test) {
			StepSimulation ();
		}
	}

	public void SetupWithLevel(BonsaiLevel level) {
		growthSpeed = level.GrowthSpeed ();
	}

	public void StepSimulation() {
		t = growthSpeed;
		// The cursor moves by growthSpeed × fixed step × 0.05 and is clamped to 0–1. With speed
		// 0.001 and a 0.02 s step it moves 0.000001 per step, reaching 1 after a million steps.
		m_bonsaiData.growthCursor += t*Time.fixedDeltaTime * .05f;
		m_bonsaiData.growthCursor = Mathf.Clamp01(m_bonsaiData.growthCursor);
		// The curves must be sampled before the recursion, because the update helpers read the
		// cached level values.
		for(int i=0;i<m_growthData.branchLevels.Length;i++) {
			m_growthData.branchLevels[i].Evaluate(m_bonsaiData.growthCursor);
		}

		RecursiveUpdateBranch (m_bonsaiData.trunk, 0, Vector3.zero);
	}

	void RecursiveCalculateForces(BonsaiBranch branch, out float mass, out Vector3 massCenter) {
		int attachIndex = branch.attachedNodeIndices.Count - 1;
		mass = 0;
		massCenter = Vector3.zero;
		for (int i = branch.nodes.Count - 2; i > 0; --i ) {
			massCenter += branch.nodes[i] ;
			mass += branch.thickness[i];
			massCenter = Vector3.Lerp(branch.nodes[i], Vector3.zero, branch.thickness[i] / mass);
			if (branch.attachedNodeIndices [attachIndex] == i ) {
				float attachedMass;
				Vector3 attachedMassCenter;
				RecursiveCalculateForces(m_bonsaiData.GetBranchWithIndex(branch.attachedBranches[attachIndex]), out attachedMass, out attachedMassCenter);
				massCenter = Vector3.Lerp(attachedMassCenter, massCenter, mass / (mass + attachedMass));
				mass += attachedMass;

			}
		}
	}

	void RecursiveUpdateBranch(BonsaiBranch branch, int branchLevel, Vector3 accumulatedPosition) {
		// Branches deeper than the configured levels reuse the last level's settings.
		BranchLevelGrowthData growthData = m_growthData.branchLevels[Mathf.Clamp(branchLevel, 0, m_growthData.branchLevels.Length-1)];

		UpdateNodes(branch, growthData);
		ThickenBranch(branch, growthData);
		// Each child is passed the parent's accumulated position plus the parent's end point, so
		// positions build up along the chain from the trunk.
		GrowBranch(branch, growthData, accumulatedPosition + branch.endPoint);
		

		for (int i = 0; i < branch.attachedBranches.Count; ++i) {
			BonsaiBranch subBranch = m_bonsaiData.GetBranchWithIndex(branch.attachedBranches[i]);
			RecursiveUpdateBranch(subBranch, branchLevel + 1, accumulatedPosition + branch.endPoint);
		}
	}

	void UpdateNodes(BonsaiBranch branch, BranchLevelGrowthData growthData) {
		Vector3 gamma = branch.nodes[Mathf.Max(0,branch.nodes.Count-2)];
		Vector3 velocity = Vector3.zero;
		Vector3 newEndPoint = Vector3.zero;
		for (int i=1; i<branch.nodes.Count-2; i++){
			Vector3 alpha = branch.nodes[i];
			Vector3 beta = branch.nodes[i-1];
			Vector3 charlie = branch.nodes[i+1];
			velocity = Vector3.zero; 
			velocity = velocity*m_growthData.m_growthRate*0.1f*t;
			
			alpha = alpha + velocity;
			branch.nodes[i] = alpha;
			newEndPoint += alpha;
		}
		// The end point becomes the sum of nodes 1 through Count − 3, and it stays zero for
		// branches with fewer than four nodes.
		branch.endPoint = newEndPoint;
	}

	void ThickenBranch(BonsaiBranch branch, BranchLevelGrowthData growthData) {
		for (int i=0 ; i<branch.thickness.Count; i++){
			branch.thickness[i] += growthData.ThickeningRate * t;
		}
	}

	void GrowBranch(BonsaiBranch branch, BranchLevelGrowthData growthData, Vector3 endPoint) {
		// When a node is due, a node is added at the last index and children are created for any
		// seed that matches the new node count, except at the deepest level. The growing direction
		// is then perturbed.
		if (TimeForNewNode (branch, growthData)) {
			branch.AddNode(branch.nodes.Count-1);
			for(int i=0;i<branch.seededBranchIndexes.Length;i++) {
				if(branch.nodes.Count == branch.seededBranchIndexes[i] && branch.branchLevel < m_growthData.branchLevels.Length - 1)
				{
					CreateNewBranch(branch, m_growthData.branchLevels[branch.branchLevel+1]);
				}
			}
			// The direction gets random jitter on each axis and an upward pull, both scaled by t.
			// Its z component is then scaled by a factor that moves from 1 toward ZBias.
			branch.growingDirection += new Vector3(Random.Range(-growthData.GrowthJitter, growthData.GrowthJitter),Random.Range(-growthData.GrowthJitter,growthData.GrowthJitter),Random.Range(-growthData.GrowthJitter,growthData.GrowthJitter))*t;
			branch.growingDirection += new Vector3(0, 1f*growthData.SearchForLight, 0)*t;
			branch.growingDirection.Scale(new Vector3(1,1,Mathf.Lerp(1, growthData.ZBias, t)));

			// Only x and y are clamped, so delta is how far the end point lies outside the
			// bounding rectangle, and subtracting it steers growth back inside. For example, an
			// end point at x 3 with xMax 2.5 gives delta x 0.5.
			Vector3 target = new Vector3(Mathf.Clamp(endPoint.x, growthData.Bounding.xMin, growthData.Bounding.xMax), Mathf.Clamp(endPoint.y, growthData.Bounding.yMin, growthData.Bounding.yMax), endPoint.z);
			Vector3 delta = endPoint - target;
			if (delta.sqrMagnitude > 0f) {
				branch.growingDirection -= delta*t;
			}

			branch.growingDirection.Normalize();
		}

		// Independently of node creation, the tip keeps moving along the growing direction until
		// the last segment reaches the target node distance.
		Vector3 distanceToPreviousNode = branch.nodes[branch.nodes.Count-1] - branch.nodes[branch.nodes.Count-2];
		if (distanceToPreviousNode.sqrMagnitude < growthData.TargetNodeDistance*growthData.TargetNodeDistance) {
			branch.nodes[branch.nodes.Count-1] += branch.growingDirection * growthData.GrowthRate * t;
		}
	}

	void CreateNewBranch(BonsaiBranch onBranch, BranchLevelGrowthData growthData) {
		BonsaiBranch newBranch = m_bonsaiData.AddBranch(onBranch);
		Vector3 dir = onBranch.nodes[onBranch.nodes.Count-2];
		newBranch.growingDirection = dir.normalized;
		// Each offset is pushed away from zero by 60, giving angles of 60 to 80 degrees either
		// way: 10 becomes 70 and −5 becomes −65. Mathf.Sign returns 1 for zero, so zero becomes
		// 60.
		float xOffset = Random.Range(-20f,20f);
		float yOffset = Random.Range(-20f,20f);
		xOffset += Mathf.Sign(xOffset)*60f;
		yOffset += Mathf.Sign(yOffset)*60f;
		
		newBranch.growingDirection = Quaternion.Euler(yOffset,xOffset,0)*newBranch.growingDirection;
		// The parent turns away from the new branch by twice their direction difference, spreading
		// the two apart.
		onBranch.growingDirection -= (newBranch.growingDirection - onBranch.growingDirection) * 2.0f;

		newBranch.seededBranchIndexes = new int[growthData.Branches];
		for(int i=0;i<growthData.Branches;i++) {
			newBranch.seededBranchIndexes[i] = Random.Range(growthData.BranchCenter - growthData.BranchRange/2, growthData.BranchCenter + growthData.BranchRange/2);
		}
	}

	bool TimeForNewNode(BonsaiBranch branch, BranchLevelGrowthData growthData) {
		// A branch with fewer than two nodes always gets a node, and a branch at MaxLength gets
		// none. Otherwise a node is due once the last node's length as a vector reaches the target
		// distance: with target 0.5 and the last node at (0, 0.6, 0), 0.36 ≥ 0.25.
		if (branch.nodes.Count < 2) {
			return true;
		}
		if (branch.nodes.Count >= growthData.MaxLength) {
			return false;
		}
		if (branch.nodes[branch.nodes.Count-1].sqrMagnitude >= growthData.TargetNodeDistance * growthData.TargetNodeDistance) {
			return true;
		}
		return false;
	}
}
