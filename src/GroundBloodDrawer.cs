/*
 * Builds ground decal quads into one dynamic mesh held in fixed-size arrays. Awake sizes the
 * arrays for maxDraws quads and takes the MeshFilter's mesh; DrawTexture writes one quad at the
 * current slot and returns that slot, which IndexedRemove later uses to clear it. Both rebuild the
 * mesh from the arrays. After maxDraws quads the slot counter wraps, so new quads overwrite the
 * oldest.
 */
using UnityEngine;

public class GroundBloodDrawer : MonoBehaviour {

    public LayerMask terrainLayer;

    private Mesh mesh;
    private Vector3[] vertices;
    private Vector3[] normals;
    private Vector2[] uvs;
    private int[] triangles;
    private int drawCount;

    public int maxDraws = 100;
    public Vector2 drawSize = new Vector2(1, 1);

    // Use this for initialization
    void Awake()
    {
        // Each quad takes four vertices and six triangle indices, so maxDraws must be set before
        // Awake; later changes do not resize these arrays.
        vertices = new Vector3[maxDraws*4];
        normals = new Vector3[maxDraws*4];
        uvs = new Vector2[maxDraws*4];
        triangles = new int[maxDraws*6];

        MeshFilter filter = GetComponent<MeshFilter>();

        if (filter == null)
        {
            Debug.LogError("No meshfilter found");
            return;
        }
        else if (filter.mesh == null)
        {
            filter.mesh = new Mesh();
            Debug.LogWarning("No mesh attached to meshfilter");
        }
        mesh = filter.mesh;
        mesh.MarkDynamic();
        mesh.name = "GroundDraw_Mesh";

        gameObject.layer = 11;
    }

    //pos = worldPos
    //UpDir = ground normal rotated to align with forward of player
    //rightDir = cross
    public int DrawTexture(Vector3 pos, Vector3 forward, Vector3 right)
    {
        //_________________________________
        //Calculate vertex positions and set
        Vector3[] tempVertices = new Vector3[4];
        // Half extents: drawSize (1,1) puts corners 0.5 along forward and 0.5 along right from
        // pos.
        Vector2 offset = (drawSize*0.5f);
        Vector3 upDir_offseted = forward * offset.y;
        Vector3 rightDir_offseted = right * offset.x;

        Terrain terrain = Terrain.activeTerrain;

        //Get normal // With basic ray
        Vector3 wantedNormal = Vector3.zero;
        RaycastHit hit;
        // Casts down from 100 units above pos over 200 units against terrainLayer and turns the
        // hit into 0 to 1 terrain coordinates for GetInterpolatedNormal; with no hit or no terrain
        // the normal stays zero and the quad gets no lift.
        if (Physics.Raycast(pos+Vector3.up*100, -Vector3.up, out hit, 200, terrainLayer) && terrain != null)
        {
            Vector3 terrainLocalPosition = hit.point - terrain.transform.position;
            float xRatio = terrainLocalPosition.x / terrain.terrainData.size.x;
            float zRatio = terrainLocalPosition.z / terrain.terrainData.size.z;

            wantedNormal = terrain.terrainData.GetInterpolatedNormal(xRatio, zRatio);
            wantedNormal.Normalize();
        }

        //root position before normals
        tempVertices[0] = pos + upDir_offseted + -rightDir_offseted; //topleft
        tempVertices[1] = pos + upDir_offseted + rightDir_offseted; //tR
        tempVertices[2] = pos + -upDir_offseted + -rightDir_offseted; //bL
        tempVertices[3] = pos + -upDir_offseted + rightDir_offseted; //bR

        for (int i = 0; i < 4; i++)
        {
            // All four corners get the terrain height under pos, so the quad is flat. Without a
            // terrain they keep the height of pos.
            if (terrain != null)
            {
                tempVertices[i].y = terrain.SampleHeight(pos) + terrain.transform.position.y;
            }
        }

        float offsetUp = 0.2f;

        //_________________________________
        //Set UVs
        vertices[drawCount*4+0] = tempVertices[0]+wantedNormal*offsetUp;
        vertices[drawCount*4+1] = tempVertices[1]+wantedNormal*offsetUp;
        vertices[drawCount*4+2] = tempVertices[2]+wantedNormal*offsetUp;
        vertices[drawCount*4+3] = tempVertices[3]+wantedNormal*offsetUp;
        
        Vector2 uvOffset = new Vector2(0.0f, 1.0f); // Currently only the top-left corner in texture can draw
     
         // The corners map to (0,1), (1,1), (0,0) and (1,0), covering the whole texture.
         uvs[drawCount * 4] = new Vector2(uvOffset.x, uvOffset.y);
         uvs[drawCount * 4 + 1] = new Vector2(uvOffset.x + 1, uvOffset.y);
         uvs[drawCount * 4 + 2] = new Vector2(uvOffset.x, uvOffset.y - 1);
         uvs[drawCount * 4 + 3] = new Vector2(uvOffset.x + 1, uvOffset.y - 1);

        //_________________________________
        //Set tris
        triangles[(drawCount * 6) + 0] = (drawCount * 4) + 0; //TL
        triangles[(drawCount * 6) + 1] = (drawCount * 4) + 1; //TR
        triangles[(drawCount * 6) + 2] = (drawCount * 4) + 2; //BL
        //TTrisB
        triangles[(drawCount * 6) + 3] = (drawCount * 4) + 2; //BL
        triangles[(drawCount * 6) + 4] = (drawCount * 4) + 1; //TR
        triangles[(drawCount * 6) + 5] = (drawCount * 4) + 3; //BR

        int drawIndex = drawCount;
        drawCount++;
        mesh.subMeshCount++;

        // Example: with maxDraws 100 the 101st draw lands in slot 0; the returned index is the
        // slot just written.
        if (drawCount >= maxDraws)
        {
            drawCount = 0;
        }

        Construct();

        return drawIndex;
    }

    /// <summary>
    /// Zeroes the slot's four vertices, normals and UVs and all six triangle indices, collapsing
    /// its triangles onto vertex 0 so nothing shows; the slot is refilled only when the wrapping
    /// counter reaches it.
    /// </summary>
    public void IndexedRemove(int groundBloodDraw)
    {
        for (int i = 0; i < 6; i++)
        {
            //remove four vertices
            if (i < 4)
            {
                vertices[groundBloodDraw * 4 + i] = Vector3.zero;
                normals[groundBloodDraw * 4 + i] = Vector3.zero;
                uvs[groundBloodDraw * 4 + i] = Vector2.zero;
                triangles[groundBloodDraw * 6 + i] = 0;
            }
            else
            {
                triangles[groundBloodDraw * 6 + i] = 0;
            }
        }

        Construct();
    }

    void Construct()
    {
        // Clearing first keeps old triangle indices from being checked against the new vertex
        // list; normals are recomputed from geometry, not taken from the normals array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
    }
}
