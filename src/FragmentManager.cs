using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debris of destroyed units. A unit's blast resource (a mesh with its materials, read from the
/// prefab Prefab/Fragment/unitCode) is cut into pieces of a few triangles each; the pieces fly
/// apart, fall, shrink away and go back to a pool of blank pieces so a blast creates no objects.
/// </summary>
public class FragmentManager : MonoBehaviour
{
    private const string BLAST_RES_PATH = "Prefab/Fragment/";

    /// <summary>
    /// Triangles cut into one piece, and the most pieces one blast may use.
    /// </summary>
    private const int TRIANGLES_PER_PIECE = 6;
    private const int MAX_PIECES_PER_BLAST = 16;

    private const float PIECE_LIFE = 1.2f;
    /// <summary>
    /// Pieces shrink to nothing over the last part of their life.
    /// </summary>
    private const float SHRINK_TIME = 0.4f;
    private const float GRAVITY = 900f;

    /// <summary>
    /// One flying piece of debris.
    /// </summary>
    private class Piece
    {
        public GameObject go;
        public MeshFilter filter;
        public Renderer render;
        public Vector3 velocity;
        public Vector3 spin;
        public float life;
    }

    #region singleton
    private static FragmentManager _instance = null;

    public static FragmentManager instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(FragmentManager)) as FragmentManager;
                if (!_instance)
                {
                    GameObject go = new GameObject("FragmentManager");
                    _instance = go.AddComponent<FragmentManager>();
                }
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// A unit code without a blast resource is cached as null, so it is looked up only once.
    /// </summary>
    private Dictionary<string, FragmentRes> blastResDic = new Dictionary<string, FragmentRes>();
    private Stack<Piece> freePieces = new Stack<Piece>();
    private List<Piece> flyingPieces = new List<Piece>();

    void OnDestroy()
    {
        blastResDic.Clear();
        freePieces.Clear();
        flyingPieces.Clear();
        _instance = null;
    }

    /// <summary>
    /// Fills the pool up to count blank pieces, so the first blasts of a battle do not create them.
    /// </summary>
    public void PreCreateOriginalPiece(int count)
    {
        while (freePieces.Count < count)
        {
            Piece piece = CreatePiece();
            piece.go.SetActive(false);
            freePieces.Push(piece);
        }
    }

    public void PreloadUnitBlastResource(string unitCode)
    {
        GetBlastRes(unitCode);
    }

    /// <summary>
    /// Units without a blast resource leave no debris.
    /// </summary>
    public void BreakFragment(string unitCode, Vector3 position, Quaternion rotation)
    {
        FragmentRes res = GetBlastRes(unitCode);
        if (res == null || res.mesh == null)
        {
            return;
        }
        BreakIntoFragment(res.mesh, res.materials, position, rotation);
    }

    /// <summary>
    /// Cuts the mesh into pieces of TRIANGLES_PER_PIECE triangles, each drawn with the material of
    /// its sub-mesh. A piece starts where it sat in the mesh and flies away from the centre.
    /// </summary>
    public void BreakIntoFragment(Mesh mesh, Material[] materials, Vector3 position, Quaternion rotation)
    {
        if (mesh == null)
        {
            return;
        }

        Vector3[] vertices = mesh.vertices;
        Vector2[] uvs = mesh.uv;
        bool hasUV = uvs != null && uvs.Length == vertices.Length;

        // Large meshes are cut into bigger pieces so one blast never uses more than
        // MAX_PIECES_PER_BLAST of them.
        int triangleCount = mesh.triangles.Length / 3;
        int perPiece = Mathf.Max(TRIANGLES_PER_PIECE, Mathf.CeilToInt(triangleCount / (float)MAX_PIECES_PER_BLAST));

        int subMeshCount = Mathf.Max(1, mesh.subMeshCount);
        for (int sub = 0; sub < subMeshCount; sub++)
        {
            int[] triangles = mesh.GetTriangles(sub);
            Material material = null;
            if (materials != null && materials.Length > 0)
            {
                material = materials[Mathf.Min(sub, materials.Length - 1)];
            }

            for (int start = 0; start < triangles.Length; start += perPiece * 3)
            {
                int count = Mathf.Min(perPiece * 3, triangles.Length - start);

                // Piece vertices are moved so the piece's pivot sits at its own centre.
                Vector3 center = Vector3.zero;
                for (int i = 0; i < count; i++)
                {
                    center += vertices[triangles[start + i]];
                }
                center /= count;

                Vector3[] pieceVertices = new Vector3[count];
                Vector2[] pieceUVs = new Vector2[count];
                int[] pieceTriangles = new int[count];
                for (int i = 0; i < count; i++)
                {
                    int index = triangles[start + i];
                    pieceVertices[i] = vertices[index] - center;
                    if (hasUV)
                    {
                        pieceUVs[i] = uvs[index];
                    }
                    pieceTriangles[i] = i;
                }

                Mesh pieceMesh = new Mesh();
                pieceMesh.vertices = pieceVertices;
                pieceMesh.uv = pieceUVs;
                pieceMesh.triangles = pieceTriangles;
                pieceMesh.RecalculateNormals();

                Vector3 offset = rotation * center;
                LaunchPiece(pieceMesh, material, position + offset, rotation, offset);
            }
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        int i = 0;
        while (i < flyingPieces.Count)
        {
            Piece piece = flyingPieces[i];
            piece.life -= deltaTime;
            if (piece.life <= 0 || piece.go == null)
            {
                flyingPieces.RemoveAt(i);
                RecyclePiece(piece);
                continue;
            }

            piece.velocity.y -= GRAVITY * deltaTime;
            Transform trans = piece.go.transform;
            trans.position += piece.velocity * deltaTime;
            trans.Rotate(piece.spin * deltaTime);
            if (piece.life < SHRINK_TIME)
            {
                trans.localScale = Vector3.one * (piece.life / SHRINK_TIME);
            }
            i++;
        }
    }

    private FragmentRes GetBlastRes(string unitCode)
    {
        FragmentRes res = null;
        if (!blastResDic.TryGetValue(unitCode, out res))
        {
            GameObject prefab = Resources.Load(BLAST_RES_PATH + unitCode) as GameObject;
            if (prefab != null)
            {
                MeshFilter filter = prefab.GetComponentInChildren<MeshFilter>();
                Renderer render = prefab.GetComponentInChildren<Renderer>();
                if (filter != null && filter.sharedMesh != null)
                {
                    res = new FragmentRes();
                    res.mesh = filter.sharedMesh;
                    res.materials = render != null ? render.sharedMaterials : null;
                }
            }
            blastResDic.Add(unitCode, res);
        }
        return res;
    }

    /// <summary>
    /// The piece flies outward along its offset from the mesh centre, always with an upward push,
    /// and spins at random.
    /// </summary>
    private void LaunchPiece(Mesh mesh, Material material, Vector3 position, Quaternion rotation, Vector3 offset)
    {
        Piece piece = freePieces.Count > 0 ? freePieces.Pop() : CreatePiece();
        if (piece.go == null)
        {
            piece = CreatePiece();
        }

        piece.filter.mesh = mesh;
        piece.render.sharedMaterial = material;

        Transform trans = piece.go.transform;
        trans.position = position;
        trans.rotation = rotation;
        trans.localScale = Vector3.one;

        Vector3 outward = offset;
        outward.z = 0;
        if (outward.sqrMagnitude < 0.01f)
        {
            outward = new Vector3(Random.Range(-1f, 1f), 1f, 0);
        }
        outward.Normalize();

        piece.velocity = outward * Random.Range(150f, 350f) + Vector3.up * Random.Range(200f, 450f);
        piece.spin = new Vector3(Random.Range(-360f, 360f), Random.Range(-360f, 360f), Random.Range(-360f, 360f));
        piece.life = PIECE_LIFE * Random.Range(0.8f, 1.2f);

        piece.go.SetActive(true);
        flyingPieces.Add(piece);
    }

    private Piece CreatePiece()
    {
        Piece piece = new Piece();
        piece.go = new GameObject("OriginalPiece");
        piece.go.transform.parent = transform;
        piece.filter = piece.go.AddComponent<MeshFilter>();
        piece.render = piece.go.AddComponent<MeshRenderer>();
        return piece;
    }

    private void RecyclePiece(Piece piece)
    {
        if (piece.go == null)
        {
            return;
        }
        piece.go.SetActive(false);
        piece.filter.mesh = null;
        freePieces.Push(piece);
    }
}
