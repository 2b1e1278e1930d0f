using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    public MeshFilter plane;
    public GameObject s;

    // Start is called before the first frame update
    void Start()
    {
        // Spawns one copy of s at each vertex of the plane, converted to world space. Vertices
        // that share a position get one copy each.
        Vector3[] verticis = plane.mesh.vertices;

        foreach (Vector3 v in verticis)
        {
            Instantiate(s, plane.transform.TransformPoint(v), Quaternion.identity);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
