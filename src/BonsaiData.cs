/*
 * Holds the bonsai tree's save data: branches kept in one flat list and linked by index, plus tile
 * slots placed on them. Each branch stores per-node positions and thickness in parallel lists. It
 * also records each child branch with the node the child hangs from. BonsaiData.Setup must create
 * the trunk before trunk or AddBranch is used. Inserting a node shifts the stored attachment
 * indices so that children stay on the same node.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class BonsaiTileSlot
{
    public BonsaiTileSlot() { }

    [JsonProperty] public Vector3 localPosition;

    [JsonProperty] public Vector3 positionInPlane;

    [JsonProperty] public int slotId;

    [JsonProperty] public int branchIndex;

    public bool awake = true;
}

public class BonsaiBranch
{
    public BonsaiBranch()
    {
        attachedBranches = new List<int>();
        attachedNodeIndices = new List<int>();

        nodes = new List<Vector3>();
        momentum = new List<Vector3>();
        thickness = new List<float>();
    }

    /// <summary>
    /// Seeds the branch with one node at the origin with thickness 0, so nodes and thickness start
    /// with one entry each.
    /// </summary>
    public BonsaiBranch( int index , int level )
    {
        attachedBranches = new List<int>();
        attachedNodeIndices = new List<int>();

        nodes = new List<Vector3>();
        momentum = new List<Vector3>();
        thickness = new List<float>();

        nodes.Add( Vector3.zero );
        thickness.Add( 0 );
        branchIndex = index;
        branchLevel = level;
    }

    [JsonProperty] public List<Vector3> nodes { get; set; }
    [JsonProperty] public List<Vector3> momentum { get; set; }
    [JsonProperty] public List<int> attachedBranches;
    [JsonProperty] public List<int> attachedNodeIndices;
    [JsonProperty] public List<float> thickness;
    [JsonProperty] public int branchIndex;
    [JsonProperty] public int branchLevel;
    [JsonProperty] public float prefferedNodeSpacing;
    [JsonProperty] public Vector3 growingDirection;
    [JsonProperty] public Vector3 endPoint;
    [JsonProperty] public int[] seededBranchIndexes;
    [JsonProperty] public float tileSlotDensity;

    /// <summary>
    /// Example: a base thickness of 0.1 gives sqrt(5 − 2.5) ≈ 1.58. Any base thickness of 0.05 or
    /// less gives 0.
    /// </summary>
    public float GetFoilageSize()
    {
        return Mathf.Sqrt( Mathf.Max( 0 , thickness[ 0 ] * 50 - 2.5f ) );
    }

    /// <summary>
    /// Inserts a node after index, which is clamped into range first. For a node inside the branch
    /// at (0,4,0), the new node goes to (0,2,0) and that node moves to (0,3,0). The new thickness
    /// is the mean of thickness[index] and thickness[index+1]. At the last node, the new node is
    /// placed at growingDirection × 0.1 with thickness 0.
    /// </summary>
    public void AddNode( int index )
    {
        index = Mathf.Clamp( index , 0 , nodes.Count - 1 );
        Vector3 newPosition = Vector3.zero;
        float newSize = thickness[ index ];

        if( index < nodes.Count - 1 )
        {
            newPosition = Vector3.Lerp( newPosition , nodes[ index ] , 0.5f );
            newSize = Mathf.Lerp( newSize , thickness[ index + 1 ] , 0.5f );
            nodes[ index ] = Vector3.Lerp( newPosition , nodes[ index ] , 0.5f );
        }
        else
        {
            newPosition += growingDirection * 0.1f;
            newSize = 0;
        }

        nodes.Insert( index + 1 , newPosition );
        thickness.Insert( index + 1 , newSize );

        // Attachments after the inserted node shift by one so each child branch stays on the same
        // node.
        BumpAttachmentAfter( index );
    }

    /// <summary>
    /// Records the child at the current last node, so a branch added now hangs from this branch's
    /// tip.
    /// </summary>
    public void AddBranch( int branchIndex )
    {
        attachedBranches.Add( branchIndex );
        attachedNodeIndices.Add( nodes.Count - 1 );
    }

    /// <summary>
    /// Example: with attachments at nodes [1, 3] and an insert after node 2, they become [1, 4]. An
    /// attachment on node 2 itself stays where it is.
    /// </summary>
    private void BumpAttachmentAfter( int index )
    {
        for( int i = 0; i < attachedNodeIndices.Count; i++ )
        {
            if( attachedNodeIndices[ i ] > index )
            {
                attachedNodeIndices[ i ]++;
            }
        }
    }
}

[JsonObject(MemberSerialization.OptIn)]
public class BonsaiData
{

    public BonsaiData() { }

    [JsonProperty] public int currentLevel;

    [JsonProperty] public int currentWater;

    [JsonProperty] public float waterToConsume;

    [JsonProperty] public float growthCursor;

    [JsonProperty] public List<BonsaiTileSlot> tileSlots = new List<BonsaiTileSlot>();

    [JsonProperty] public List<BonsaiBranch> allBranches = new List<BonsaiBranch>();

    /// <summary>
    /// Throws when allBranches is empty, so Setup must have run.
    /// </summary>
    public BonsaiBranch trunk { get { return allBranches[ 0 ]; } }

    public void Setup()
    {
        allBranches.Add( new BonsaiBranch( 0 , 0 ) );
    }

    /// <summary>
    /// The new branch's index is its position in allBranches, and its level is one above its
    /// parent's. The parent records that index at its last node.
    /// </summary>
    public BonsaiBranch AddBranch( BonsaiBranch onBranch )
    {
        BonsaiBranch newBranch = new BonsaiBranch( allBranches.Count , onBranch.branchLevel + 1 );
        allBranches.Add( newBranch );
        onBranch.AddBranch( allBranches.Count - 1 );
        return newBranch;
    }

    /// <summary>
    /// Slot IDs go up by one from the last slot in the list, starting at 0. With a last slot ID of
    /// 7, the new slot gets 8.
    /// </summary>
    public BonsaiTileSlot AddTileSlot( int branchIndex , Vector3 positionOnPlane )
    {
        BonsaiTileSlot newSlot = new BonsaiTileSlot();
        newSlot.branchIndex = branchIndex;
        newSlot.slotId = 0;
        newSlot.positionInPlane = positionOnPlane;
        if( tileSlots.Count > 0 )
        {
            newSlot.slotId = tileSlots[ tileSlots.Count - 1 ].slotId + 1;
        }

        tileSlots.Add( newSlot );
        return newSlot;
    }

    /// <summary>
    /// Out-of-range indices clamp to the nearest branch: 99 with five branches returns branch 4. An
    /// empty list still throws.
    /// </summary>
    public BonsaiBranch GetBranchWithIndex( int index )
    {
        return allBranches[ Mathf.Clamp( index , 0 , allBranches.Count - 1 ) ];
    }
}
