/*
 * Builds a flat road mesh from three text files: x,z vertex pairs at y = 0, uv pairs, and one
 * triangle of three vertex indices per line. It then places cone pairs beside every 250th point of
 * the trajectory file. The vertex and uv files should have the same line count, since the mesh
 * pairs them by index.
 */
using UnityEngine;
using System.IO;
using System;
using System.Globalization;
using System.Threading;

public class CreateRoadMesh : MonoBehaviour{
    Vector3[] v;
    Vector2[] uv;
    Vector3[] n;
    int[] tr;

    // Use this for initialization
    void Start () {
        // The invariant culture makes Single.Parse accept '.' as the decimal separator.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        Mesh mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        
        // x/y-values
        string [] trackContent = File.ReadAllLines("track_vertices.txt");
        v = new Vector3[trackContent.Length];
        n = new Vector3[trackContent.Length];
        int cnt = 0;
        foreach (string line in trackContent)
        {
            var coord = line.Split(',');
            v[cnt].Set(Single.Parse(coord[0]), 0, Single.Parse(coord[1]));
            // Every normal points straight up, because the road lies in the y = 0 plane.
            n[cnt].Set(0, 1, 0);
            cnt++;
        }

        // uv coordinates
        trackContent = File.ReadAllLines("track_uv.txt");
        uv = new Vector2[trackContent.Length];
        cnt = 0;
        foreach (string line in trackContent)
        {
            var coord = line.Split(',');
            uv[cnt++].Set(Single.Parse(coord[0]), Single.Parse(coord[1]));
        }

        mesh.vertices = v;
        mesh.normals = n;
        mesh.uv = uv;

        // triangles
        trackContent = File.ReadAllLines("track_triangles.txt");
        tr = new int[3 * trackContent.Length];
        cnt = 0;
        foreach (string line in trackContent)
        {
            var coord = line.Split(',');
            tr[3 * cnt + 0] = Int32.Parse(coord[0]);
            tr[3 * cnt + 1] = Int32.Parse(coord[1]);
            tr[3 * cnt + 2] = Int32.Parse(coord[2]);
            cnt++;
        }
        // Triangles are set after the vertices, so the mesh can check their indices against the
        // vertex array.
        mesh.triangles = tr;

        //place stopping cones
        var markers = gameObject.transform.Find("Markers").gameObject;
        var lp_base = markers.transform.Find("LPBase").gameObject;
        trackContent = File.ReadAllLines("track_trajectory.txt");
        for (int i = 0; i < trackContent.Length; i += 250)
        {
            var coords = trackContent[i].Split(',');
            Vector3 point = new Vector3(Single.Parse(coords[0]), 0, Single.Parse(coords[1]));
            float heading = Single.Parse(coords[2]);
            // The heading is given in degrees, and norm is the unit vector to the left of it:
            // heading 0 gives (0,0,1), so the cones sit 2.3 away on either side along z.
            Vector3 norm = new Vector3(-(float)Math.Sin(heading * Math.PI / 180d), 0, (float)Math.Cos(heading * Math.PI / 180d));
            Vector3 pointLeft = point + 2.3f * norm;
            Vector3 pointRight = point - 2.3f *norm;
            Instantiate(lp_base, pointLeft, Quaternion.Euler(0, heading, 0), markers.transform);
            Instantiate(lp_base, pointRight, Quaternion.Euler(0, heading + 180, 0), markers.transform);
        }
        // The template cone is removed after cloning, so only the placed copies remain.
        Destroy(lp_base);
    }
    // Update is called once per frame
    void Update ()
    {

    }
}
