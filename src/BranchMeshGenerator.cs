/*
 * Builds a tube mesh for one branch from its node offsets and per-node thickness. Generate sizes
 * the vertex, UV and triangle buffers for the node count and fills one ring of NumberOfSides + 1
 * vertices at the end of each node, plus one tip vertex. It then hands these buffers to the
 * MeshFilter's shared mesh. Vertex positions are rebuilt on every call, but triangle indices only
 * when the node count changes. endPoint and endRotation are left for BranchInstanceController to
 * place the foliage.
 */
using UnityEngine;

public class BranchMeshGenerator : MonoBehaviour {

    public int Seed;
    public int NumberOfSides = 16;
    public float BaseRadius = 2;
    public float BranchRoundness = 0.8f;
    public Vector3 endPoint = Vector3.zero;
    public Quaternion endRotation = Quaternion.identity;
    [SerializeField, HideInInspector] float checksumSerialized;
    Vector3[] vertices;
    Vector2[] uvs;
    int[] triangles;
    int vertexIndex;
    int uvIndex;
    int triangleIndex;

    float[] ringShape;

    [System.NonSerialized, HideInInspector] public MeshRenderer Renderer;
    MeshFilter filter;
    int prevNodeCount = 0;

    void OnEnable()
    {
        // Returns early once both components are cached; otherwise it finds or adds the MeshFilter
        // and the MeshRenderer.
        if (filter != null && Renderer != null)
            return;

        gameObject.isStatic = true;
        filter = gameObject.GetComponent<MeshFilter>();
        if (filter == null)
            filter = gameObject.AddComponent<MeshFilter>();

        Renderer = gameObject.GetComponent<MeshRenderer> ();
		if (Renderer == null)
            Renderer = gameObject.AddComponent<MeshRenderer>();
		
    }

    public void Generate(BonsaiBranch branch)
    {
        // The mesh is rewritten at runtime, so the object is no longer marked static.
        gameObject.isStatic = false;

        bool shouldRegenerateTriangles = false;
        if (vertices == null)
        {
            // Each ring repeats its first vertex at the seam, and one tip vertex follows the
            // rings. Triangles take six indices per side between consecutive rings, plus three per
            // side for the tip fan: 16 sides and 3 nodes give 52 vertices and 240 indices.
            vertices = new Vector3[((NumberOfSides + 1) * branch.nodes.Count) + 1];
            uvs = new Vector2[((NumberOfSides + 1) * branch.nodes.Count) + 1];
            triangles = new int[(NumberOfSides * 6 * (branch.nodes.Count - 1)) + (NumberOfSides * 3)];
            shouldRegenerateTriangles = true;
        }
        else if (prevNodeCount != branch.nodes.Count)
        {
            // Resize keeps the old contents, but every vertex is rewritten and the triangles are
            // rebuilt.
            System.Array.Resize(ref vertices, ((NumberOfSides + 1) * branch.nodes.Count) + 1);
            System.Array.Resize(ref uvs, ((NumberOfSides + 1) * branch.nodes.Count) + 1);
            System.Array.Resize(ref triangles, (NumberOfSides * 6 * (branch.nodes.Count - 1)) + (NumberOfSides * 3));
            shouldRegenerateTriangles = true;
        }

        vertexIndex = 0;
        uvIndex = 0;
        triangleIndex = 0;
        prevNodeCount = branch.nodes.Count;

        SetTreeRingShape();
        GenerateBranch(branch, 0, shouldRegenerateTriangles);
        // Optimize reorders the mesh's vertices, so the kept triangles are set again with every update.
        SetTreeMesh(true);
    }

    void SetTreeMesh(bool setTriangles)
    {
        Mesh mesh = filter.sharedMesh;
        // The first call creates the mesh; later calls mark the existing mesh dynamic because it
        // is rewritten.
        if (mesh == null)
            filter.sharedMesh = mesh = new Mesh();
        else
            mesh.MarkDynamic();

        mesh.vertices = vertices;
        mesh.uv = uvs;
        if (setTriangles)
        {
            mesh.triangles = triangles;
        }
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    void GenerateBranch(BonsaiBranch branch, float texCoordV, bool regenerateTriangles)
    {
        Vector3 localInnerVert = Vector3.zero; // Temporary vert used for computing next locations
        float texCoordU = 1.0f / NumberOfSides;
        // The angle step is 2π/NumberOfSides while U steps by 1/NumberOfSides, so the seam vertex
        // gets angle 2π and U 1.
        float texCoordUStep = Mathf.PI * 2.0f * texCoordU;
        Vector2 texCoord = new Vector2(0, texCoordV);
        int previousRingCenter = -1;
        Quaternion currentNodeRotation = Quaternion.Euler(0, -90, 180);
        
        Vector3 previousNode = Vector3.zero;
        Vector3 localPosition = Vector3.zero;

        for (int nodeIndex = 0; nodeIndex < branch.nodes.Count; nodeIndex++) {
            float theta = 0;
            float radius = branch.thickness[nodeIndex];
            texCoord = new Vector2(0, texCoordV);

            // localPosition is the start of node i and previousNode is its end; the ring is built
            // at the end.
            localPosition = previousNode;
            previousNode += branch.nodes[nodeIndex];

            Vector3 nextPosition = previousNode;
            if (nodeIndex < branch.nodes.Count - 1) {
                nextPosition = previousNode + branch.nodes[nodeIndex + 1];
            }

            // The heading runs from this node's start to the next node's end and keeps the
            // previous up vector, so consecutive rings do not twist. A zero span keeps the last
            // rotation.
            if (nextPosition - localPosition != Vector3.zero) {
                currentNodeRotation = Quaternion.LookRotation(nextPosition - localPosition, currentNodeRotation * Vector3.up);
            }

            float VCoordStep = Vector3.Distance(previousNode, nextPosition);
            // The extra 90° about x turns the local xz ring plane into the plane across the
            // heading.
            Quaternion rotationMatrix = currentNodeRotation * Quaternion.Euler(90, 0, 0);

            for (var i = 0; i <= NumberOfSides; i++) {
                float ringDistance = ringShape[i] * radius;
                localInnerVert.x = ringDistance * Mathf.Cos(theta);
                localInnerVert.z = ringDistance * Mathf.Sin(theta);
                vertices[vertexIndex++] = previousNode + rotationMatrix * localInnerVert;
                uvs[uvIndex++] = texCoord;

                texCoord.x += texCoordU;
                theta += texCoordUStep;
            }

            if ((previousRingCenter >= 0) && regenerateTriangles) {
                // Create the triangles now that we have two rings to reference
                // Once we reach the 2nd ring's center we're ready to create all the other triangles
                // This triangle pattern is closed, but unfilled, so we don't need to create one for the last ring -> first ring
                for (int prevRingVert = vertexIndex - NumberOfSides - 1; prevRingVert < vertexIndex - 1; prevRingVert++) {
                    // prevRingVert walks the ring just written while previousRingCenter walks the
                    // previous ring, building one quad per side as both advance.
                    triangles[triangleIndex++] = previousRingCenter + 1;
                    triangles[triangleIndex++] = previousRingCenter;
                    triangles[triangleIndex++] = prevRingVert;

                    triangles[triangleIndex++] = prevRingVert;
                    triangles[triangleIndex++] = prevRingVert + 1;
                    triangles[triangleIndex++] = previousRingCenter + 1;

                    previousRingCenter++;
                }
            }

            // V advances faster on thin segments: a step of 1 with radius 0.5 gives 0.0625 × (1 +
            // 2) = 0.1875.
            texCoordV += 0.25f * 0.25f * ( VCoordStep + VCoordStep / radius );

            previousRingCenter = vertexIndex - NumberOfSides - 1;
        }

        // One more vert on the end of the branch
        vertices[vertexIndex++] = previousNode;
        uvs[uvIndex++] = texCoord + Vector2.one;

        if (regenerateTriangles) {
            // A fan joins each of the last ring's NumberOfSides edges to the tip vertex. A
            // one-node branch gets only this fan.
            for (int lastRing = vertexIndex - NumberOfSides - 2; lastRing < vertexIndex - 2; lastRing++) {
                triangles[triangleIndex++] = lastRing;
                triangles[triangleIndex++] = vertexIndex - 1;
                triangles[triangleIndex++] = lastRing + 1;
            }
        }

        // BranchInstanceController reads these after Generate to place the foliage model.
        endPoint = previousNode;
        endRotation = currentNodeRotation;
    }

    void SetTreeRingShape()
    {
        // Every side uses radius factor 1, and the seam entry copies the first so the ring closes.
        ringShape = new float[NumberOfSides + 1];
        for (int i = 0; i < NumberOfSides; i++) {
            ringShape[i] = 1;
        }
        ringShape[NumberOfSides] = ringShape[0];
    }

    public void Update()
    {
    }
}
