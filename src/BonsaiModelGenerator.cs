/*
 * Builds the bonsai's scene objects from a BonsaiData tree and keeps its tile slots placed on the
 * foliage. RefreshBonsai creates or reuses one BranchInstanceController per branch, starting at
 * the trunk and walking down the tree. It registers each controller in m_branchControllers by
 * branch index and projects each branch's foliage center onto a plane thirty units behind the
 * origin. Each tile slot stores an offset in that plane, relative to its branch's projected
 * position. UpdateTileSlots pushes overlapping slots apart, then casts rays from the plane onto
 * branch colliders to reattach each slot to the branch it lands on and to place its instance at
 * the hit point. UpdateTileSlots does nothing until RefreshBonsai has run once.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonsaiModelGenerator : MonoBehaviour
{
    [SerializeField] public GameObject m_branchPrefab = null;
    [SerializeField] public GameObject m_tileSlotPrefab = null;
    [System.NonSerialized, HideInInspector] public BonsaiData m_bonsaiData = null;

    /// <summary>
    /// Every branch controller in the tree, trunk included, keyed by branch index. Slot code
    /// indexes this directly, so it throws if a slot names a branch index that is not registered.
    /// </summary>
    Dictionary<int, BranchInstanceController> m_branchControllers = new Dictionary<int, BranchInstanceController>();
    BranchInstanceController trunkInstance = null;
    /// <summary>
    /// Tile slot instances keyed by slot id. GetTileSlotInstance creates them when first needed.
    /// </summary>
    Dictionary<int, GameObject> m_tileSlotGameObjects = new Dictionary<int, GameObject>();
    /// <summary>
    /// Plane that foliage centers are projected onto and that tile slot rays start from. It is
    /// assigned in Start.
    /// </summary>
    Plane m_tileRaycastPlane = new Plane();

    /// <summary>
    /// Slots whose absolute plane positions are closer than this push each other apart in
    /// UpdateTileSlots.
    /// </summary>
    public float tileSlotBoundingRadius = 1.0f;
    public LayerMask tileSlotRaycastMask = 0;

    public bool testTileSlot = false;
    bool generated = false;
    /// <summary>
    /// Per-second factor applied to the separation vector. The push from each overlapping slot is
    /// clamped to maxTileSlotAvoidDistance.
    /// </summary>
    public float tileSlotAvoidForce = 0.1f;
    public float maxTileSlotAvoidDistance = 0.5f;
    public float tileSlotScale = 2.0f;

    // Start is called before the first frame update
    void Start()
    {
        // The normal points along +z and the plane passes through (0,0,-30). A ray starting at z=0
        // and heading -z meets it at distance 30; a point already past it gets no hit.
        m_tileRaycastPlane = new Plane(Vector3.forward, Vector3.zero + Vector3.back * 30.0f);
    }

    public void SetupWithBonsaiData(BonsaiData bonsaiData)
    {
        m_bonsaiData = bonsaiData;
        RefreshBonsai();
        UpdateTileSlots();
    }

    public GameObject GetSlotInstanceWithId(int slotId)
    {
        if (m_tileSlotGameObjects.ContainsKey(slotId))
        {
            return m_tileSlotGameObjects[slotId];
        }
        return null;
    }

    /// <summary>
    /// Returns the dictionary's live value view, so it reflects slots added later.
    /// </summary>
    public Dictionary<int, GameObject>.ValueCollection GetAllTileSlots() {
        return m_tileSlotGameObjects.Values;
    }

    public void RefreshBonsai()
    {
        // The trunk controller is made once and then reused, so later refreshes regenerate meshes
        // in place instead of rebuilding the hierarchy.
        if (trunkInstance == null)
        {
            trunkInstance = CreateBranch();
            trunkInstance.transform.parent = transform;
            trunkInstance.transform.localPosition = Vector3.zero;
            trunkInstance.transform.localScale = Vector3.one;
            m_branchControllers.Add(m_bonsaiData.trunk.branchIndex, trunkInstance);
        }
        RecursiveUpdate(trunkInstance, m_bonsaiData.trunk);
        // Densities are computed only after the whole tree has been updated, because
        // TileSlotDensity reads the PositionOnPlane of every slot's parent.
        foreach (var branchController in m_branchControllers.Values) {
            branchController.GetBranchData().tileSlotDensity = TileSlotDensity(branchController);
        }
        generated = true;

        // Inspector toggle: the next refresh adds one random slot and clears the toggle.
        if (testTileSlot)
        {
            testTileSlot = false;
            AddNewTileSlot();
        }
        UpdateTileSlots();
    }

    void RecursiveUpdate(BranchInstanceController branchController, BonsaiBranch branch)
    {
        branchController.UpdateWithBranch(branch);

        // currentPosition is the sum of the node offsets before node i, so a child attached at
        // node index k sits at nodes[0] + ... + nodes[k-1]. With nodes (0,1,0) and (0,2,0), a
        // child at index 1 is placed at (0,1,0).
        Vector3 currentPosition = new Vector3(0, 0, 0);
        int nextChildIndex = 0;
        for (int i = 0; i < branch.nodes.Count; i++)
        {
            // attachedNodeIndices must be ascending and parallel to attachedBranches. A child
            // whose index is at or past nodes.Count is never reached and is skipped.
            while (nextChildIndex < branch.attachedBranches.Count &&
                   branch.attachedNodeIndices[nextChildIndex] <= i)
            {
                BonsaiBranch childBranch = m_bonsaiData.GetBranchWithIndex(branch.attachedBranches[nextChildIndex]);
                // An existing controller is reused by index; otherwise a new one is created, set
                // up and registered. Dictionary.Add throws if the index is already registered, so
                // each branch index must appear only once in the tree.
                BranchInstanceController childBranchController = branchController.GetChildBranchWithIndex(childBranch.branchIndex);
                if (childBranchController == null) {
                    childBranchController = CreateBranch();
                    childBranchController.SetupWithBranch(childBranch);
                    branchController.AddChildBranch(childBranchController);
                    m_branchControllers.Add(childBranch.branchIndex, childBranchController);
                }
                Vector3 childPosition = currentPosition;
                childBranchController.transform.parent = branchController.transform;
                childBranchController.transform.localPosition = childPosition;
                childBranchController.transform.localScale = Vector3.one;

                RecursiveUpdate(childBranchController, childBranch);
                nextChildIndex++;
            }
            currentPosition += branch.nodes[i];
        }

        // The foliage center is converted into this generator's local space and cast along -z onto
        // the plane. When Raycast misses, the branch keeps its previous plane position.
        Vector3 sourcePosition = transform.InverseTransformPoint(branchController.GetCenterOfFoilage());
        Ray rayToCenterOfFoliage = new Ray(sourcePosition, Vector3.back);
        float distanceToPlane = 0;
        if (m_tileRaycastPlane.Raycast(rayToCenterOfFoliage, out distanceToPlane))
        {
            branchController.SetPositionOnPlane(rayToCenterOfFoliage.GetPoint(distanceToPlane));
        }
    }

    BranchInstanceController GetLeastDenseBranchInstance() {
        // Starts at the same 1000 that TileSlotDensity returns for branches with no foliage, and
        // the comparison is strict, so those branches are never chosen. Returns null when no
        // branch qualifies.
        float lowestDensity = 1000f;
        BranchInstanceController leastDenseInstance = null;
        foreach (var branchController in m_branchControllers.Values) {
            if (branchController.GetBranchData().tileSlotDensity < lowestDensity) {
                lowestDensity = branchController.GetBranchData().tileSlotDensity;
                leastDenseInstance = branchController;
            }
        }
        return leastDenseInstance;
    }

    public int AddNewTileSlot(float direction = -1f) {
        BranchInstanceController leastDenseBranch = GetLeastDenseBranchInstance();
        if (leastDenseBranch != null) {
            Vector3 newSlotPosition;
            // A non-negative direction is an angle in degrees about z, measured from Vector3.left,
            // and puts the slot at 0.9 of the foliage size: size 2 with direction 90 gives
            // (0,-1.8,0). Otherwise both the angle (0 to 180) and the distance are random, which
            // keeps the slot in the half with y at or below zero.
            if (direction >= 0.0f) {
                newSlotPosition = Quaternion.Euler(0, 0, direction) * Vector3.left * leastDenseBranch.GetBranchData().GetFoilageSize() * 0.9f;
            } else {
                float randomDistanceFromCenter = Random.Range(0f, leastDenseBranch.GetBranchData().GetFoilageSize() * 0.9f);
                float randomAngle = Random.Range(0.0f, 180f);
                newSlotPosition = Quaternion.Euler(0, 0, randomAngle) * Vector3.left * randomDistanceFromCenter;
            }
            // The offset is relative to the branch's plane position. The instance starts inactive
            // and is placed only when a later UpdateTileSlots ray hits a branch.
            var tileSlot = m_bonsaiData.AddTileSlot(leastDenseBranch.branchIndex, newSlotPosition);
            GetTileSlotInstance(tileSlot);
            return tileSlot.slotId;
        }
        // Returns 0 when no branch could take a slot.
        return 0;
    }

    void UpdateTileSlots() {
        // Only run the code in generate method
        if (!generated) {
            return;
        }

        foreach (BonsaiTileSlot slot in m_bonsaiData.tileSlots)
        {
            // don't update slots that are not awake
            if (!slot.awake) {
                continue;
            }
            BranchInstanceController slotParent = m_branchControllers[slot.branchIndex];
            // The inner loop also visits the slot itself, which gives a zero vector and so no
            // push.
            foreach (BonsaiTileSlot otherSlot in m_bonsaiData.tileSlots)
            {
                BranchInstanceController otherSlotParent = m_branchControllers[otherSlot.branchIndex];
                // Offsets are compared in absolute plane space by adding each parent's plane
                // position.
                Vector3 slotDistance = otherSlot.positionInPlane + otherSlotParent.PositionOnPlane() - (slot.positionInPlane + slotParent.PositionOnPlane());
                if (slotDistance.sqrMagnitude < (tileSlotBoundingRadius * tileSlotBoundingRadius))
                {
                    // The slot moves away from the other by a fraction of their separation. With
                    // radius 1, the other slot 0.5 units to the right, force 0.1 and a 0.02 s
                    // frame, the push is 0.001 to the left. Any slot it overlaps is woken so that
                    // slot separates on later calls too.
                    Vector3 deltaDistance = Vector3.ClampMagnitude(slotDistance * tileSlotAvoidForce * Time.deltaTime, maxTileSlotAvoidDistance);
                    slot.positionInPlane -= deltaDistance;
                    otherSlot.awake = true;
                }
            }

            Vector3 positionInBranch = slot.positionInPlane;
            // After separation the offset is clamped to a disc of 0.6 times the parent's foliage
            // size.
            float radius = slotParent.GetBranchData().GetFoilageSize() * 0.6f;
            if (positionInBranch.sqrMagnitude > radius * radius) {
                slot.positionInPlane = Vector3.ClampMagnitude(slot.positionInPlane, radius);
            }
        }

        // Placement runs for every slot, awake or not. A slot whose ray hits nothing keeps its
        // branch, offset and instance state.
        foreach (var slot in m_bonsaiData.tileSlots) {
            var branchController = m_branchControllers[slot.branchIndex];
            Vector3 planePosition = transform.TransformPoint(slot.positionInPlane + branchController.PositionOnPlane());
            Ray branchRay = new Ray(planePosition, transform.forward);
            RaycastHit hit;
            // Rays start on the plane and run along the generator's forward axis for 100 units,
            // hitting only layers in tileSlotRaycastMask.
            if (Physics.Raycast(branchRay, out hit, 100f, tileSlotRaycastMask.value))
            {
                BranchInstanceController newBranchController = hit.transform.GetComponentInParent<BranchInstanceController>();
                if (branchController != newBranchController) {
                    // When the hit belongs to another branch, the offset is rebased onto that
                    // branch's plane position, so the absolute plane position stays the same while
                    // the slot takes that branch's index.
                    slot.positionInPlane = slot.positionInPlane + branchController.PositionOnPlane() - newBranchController.PositionOnPlane();
                    slot.branchIndex = newBranchController.branchIndex;
                }

                GameObject slotInstance = GetTileSlotInstance(slot);
                if (!slotInstance.activeSelf) {
                    slotInstance.SetActive(true);
                }
                // Keep in hierarchy so it inherits animation
                slotInstance.transform.SetParent(newBranchController.transform);
                slotInstance.transform.position = hit.point;
                // The rotation is halfway between identity and facing into the hit surface.
                slotInstance.transform.rotation = Quaternion.Slerp(Quaternion.identity, Quaternion.LookRotation(-hit.normal, Vector3.up), 0.5f);
                slotInstance.transform.localScale = Vector3.one * tileSlotScale;
            }
        }
    }

    public void LevelUpAnimation() {
        foreach (var branchController in m_branchControllers.Values) {
            branchController.LevelUpAnimation();
        }
    }

    public void EndLevelUpAnimation() {
        foreach (var branchController in m_branchControllers.Values) {
            branchController.LevelUpAnimationEnd();
        }
    }

    public void EnablePhysics() {
        foreach (BranchInstanceController branchController in m_branchControllers.Values)
        {
            branchController.EnablePhysics();
        }
        // Each slot instance needs a PhysicsSpringDragController among its children.
        foreach (GameObject gameObject in m_tileSlotGameObjects.Values) {
            gameObject.GetComponentInChildren<PhysicsSpringDragController>().EnablePhysics();
        }
    }

    public void DisablePhysics(float duration)
    {
        foreach (BranchInstanceController branchController in m_branchControllers.Values)
        {
            branchController.DisablePhysics(duration);
        }
        foreach (GameObject gameObject in m_tileSlotGameObjects.Values) {
            // Only active slot instances are passed the duration.
            if (gameObject.activeSelf) {
                gameObject.GetComponentInChildren<PhysicsSpringDragController>().DisablePhysics(duration);
            }
        }
    }

    /// <summary>
    /// Returns the cached instance for the slot id. Otherwise it instantiates the prefab, caches it
    /// and leaves it inactive until UpdateTileSlots places it.
    /// </summary>
    GameObject GetTileSlotInstance(BonsaiTileSlot tileSlot) {
        GameObject slotInstance = null;
        if (m_tileSlotGameObjects.ContainsKey(tileSlot.slotId)) {
            slotInstance = m_tileSlotGameObjects[tileSlot.slotId];
        } else {
            // create a new tile slot and store it in the dictionary
            slotInstance = Instantiate(m_tileSlotPrefab);
            m_tileSlotGameObjects.Add(tileSlot.slotId, slotInstance);
            slotInstance.SetActive(false);
        }
        return slotInstance;
    }

    BranchInstanceController CreateBranch()
    {
        // The prefab must carry a BranchInstanceController on its root object.
        GameObject branchInstance = Instantiate(m_branchPrefab);
        return branchInstance.GetComponent<BranchInstanceController>();
    }

    /// <summary>
    /// Counts slots whose absolute plane position lies within the foliage size of the branch's
    /// plane position, then divides by the size squared: three slots within size 2 give 0.75. A
    /// zero size returns 1000, so AddNewTileSlot never picks that branch.
    /// </summary>
    float TileSlotDensity(BranchInstanceController branchInstance){
        int tileSlotCount = 0;
        float radius = branchInstance.GetBranchData().GetFoilageSize();
        if (radius == 0f) {
            return 1000f;
        }
        Vector3 branchPosition = branchInstance.PositionOnPlane();
        foreach (var tileSlot in m_bonsaiData.tileSlots) {
            BranchInstanceController slotParent = m_branchControllers[tileSlot.branchIndex];
            if (Vector3.Distance(branchPosition, tileSlot.positionInPlane + slotParent.PositionOnPlane()) <= radius) {
                tileSlotCount += 1;
            } 
        }
        return tileSlotCount / (radius * radius);
    }
}
