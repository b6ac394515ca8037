/*
 * Drives one branch's scene object: its generated mesh, the foliage model at the branch tip, its
 * cached plane position and its spring joint to the parent branch. BonsaiModelGenerator sets the
 * branch data and plane positions, looks up children by branch index, and switches physics on and
 * off across the whole tree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BranchInstanceController : MonoBehaviour
{
    public int branchIndex;
    [SerializeField] BranchMeshGenerator m_meshGenerator = null;
    [SerializeField] GameObject m_endpointModel = null;
    [SerializeField] GameObject m_collisionCenter = null;
    [SerializeField] Rigidbody m_rigidBody = null;
    [SerializeField] ConfigurableJoint m_joint = null;
    [SerializeField] Animation m_animation = null;
    BonsaiBranch m_branchData;
    private Dictionary<int, BranchInstanceController> branches = new Dictionary<int, BranchInstanceController>();

    Vector3 m_positionOnPlane = new Vector3();

    public void SetPositionOnPlane(Vector3 position)
    {
        m_positionOnPlane = position;
    }

    public Vector3 GetCenterOfFoilage()
    {
        return m_collisionCenter.transform.position;
    }

    public Vector3 PositionOnPlane()
    {
        return m_positionOnPlane;
    }

    public BonsaiBranch GetBranchData() {
        return m_branchData;
    }

    public void SetupWithBranch(BonsaiBranch branch)
    {
        branchIndex = branch.branchIndex;
         m_branchData = branch;
    }

    /// <summary>
    /// Method called when the branch model data is updated
    /// </summary>
    public void UpdateWithBranch(BonsaiBranch branch)
    {
        m_branchData = branch;
        m_meshGenerator.Generate(branch);
        // The foliage model sits at the mesh's final ring center and is turned 30% of the way from
        // a fixed tilt toward the mesh's last heading. Both values come from the Generate call on
        // the line above, so that call must come first.
        m_endpointModel.transform.localPosition = m_meshGenerator.endPoint;
        m_endpointModel.transform.rotation = Quaternion.Slerp(Quaternion.Euler(-140.0f, 0, 0), m_meshGenerator.endRotation, 0.3f);
        m_endpointModel.transform.localScale = Vector3.one * branch.GetFoilageSize() * 2; // Transform.scale will auto half this since the 2x plane pivot is the center of the plane
    }

    public void EnablePhysics()
    {
        Rigidbody parentBody = transform.parent.GetComponent<Rigidbody>();
        // The drive weakens with depth. Level 0 gives spring 2000, damper 100 and force 1000;
        // level 2 gives 666.67, 33 and 333, the last two by integer division.
        JointDrive drive = new JointDrive {
            positionSpring = 2000.0f / (m_branchData.branchLevel + 1),
            positionDamper = 100 / (m_branchData.branchLevel + 1),
            maximumForce = 1000 / (m_branchData.branchLevel + 1)
        };
        m_joint.angularXDrive = drive;
        m_joint.angularYZDrive = drive;
        // With a parent Rigidbody, the joint holds the local position against that body; otherwise
        // it is anchored at the world position. transform.parent must exist.
        if (parentBody != null) {
            m_joint.connectedAnchor = transform.localPosition;
            m_joint.connectedBody = parentBody;
        } else {
            m_joint.connectedAnchor = transform.position;
        }

        m_rigidBody.isKinematic = false;
    }

    public void LevelUpAnimation()
    {
        m_animation.Play("BranchLevelUp");
    }

    public void LevelUpAnimationEnd()
    {
        m_animation.Play("BranchLevelUpEnd");
    }

    public void DisablePhysics(float duration)
    {
        // With the body kinematic and the joint detached, the coroutine alone sets the rotation.
        m_rigidBody.isKinematic = true;
        m_joint.connectedBody = null;
        m_joint.connectedAnchor = Vector3.zero;
        StartCoroutine(ResetPhysicsCoroutine(duration));
    }

    IEnumerator ResetPhysicsCoroutine(float duration)
    {
        float t = 0;
        Quaternion fromRotation = transform.localRotation;
        while (t < 1.0f)
        {
            // Slerp clamps t, so the last frame lands on identity. A zero duration makes t
            // infinite, so the rotation snaps back in one frame.
            t += Time.deltaTime / duration;
            transform.localRotation = Quaternion.Slerp(fromRotation, Quaternion.identity, t);
            yield return null;
        }
        transform.localRotation = Quaternion.identity;
    }

    public void AddChildBranch(BranchInstanceController branch)
    {
        // Throws if a child with the same index is already added.
        branches.Add(branch.branchIndex, branch);

    }

    public BranchInstanceController GetChildBranchWithIndex(int index)
    {
        if (branches.ContainsKey(index))
        {
            return branches[index];
        }
        return null;
    }
}
