using System.IO;
using System;
using System.Text;
using UnityEngine;


/// <summary>
/// Trajectory rows are x, y, heading in degrees and curvature scaled by 1000.
/// </summary>
public class Track {
    /*
     * Resembles the trajectory to follow. 
     * In find_me_on_track() current car position matched on trajectory.
     * Only works on closed tracks. It has to be a closed curve.
     */

    Vector2[] traj_pos;
    float[] traj_psi;
    float[] traj_kappa;
    int traj_len;

    Vector2 lastPos;
    float ds0;
    float lastK;
    float lastPsi;

    public Vector2 Pos_On_Track;
    public float Querablage;
    public float kappaStr;
    public float Psi;

    bool on = true;

    public Track()
    {
        
        string[] fileContent;
        if (on)
        {
            // get driven trajectory
            fileContent = File.ReadAllLines("track_trajectory.txt");
            traj_pos = new Vector2[fileContent.Length];
            traj_psi = new float[fileContent.Length];
            traj_kappa = new float[fileContent.Length];
            traj_len = fileContent.Length;
            int cnt = 0;
            foreach (string line in fileContent)
            {
                var coord = line.Split(',');
                traj_pos[cnt].Set(Single.Parse(coord[0]), Single.Parse(coord[1]));
                traj_kappa[cnt] = Single.Parse(coord[3]) / 1000;
                traj_psi[cnt++] = Single.Parse(coord[2]) * Mathf.Deg2Rad;
            }
            // init matching to last known position etc
            lastPos.Set(0f, 0f);
            // Uniform point spacing is assumed from the first two points, so at least two rows are
            // needed.
            ds0 = (traj_pos[1] - traj_pos[0]).magnitude;
            lastK = 0f;
            lastPsi = 0f;
            Pos_On_Track.Set(0f, 0f);
        }
    }

    public void find_me_on_track(float X, float Y, FileStream fs)
    {
        if (on)
        {
            string info;

            // current tangent vector on trajectory
            Vector2 pNorm = new Vector2(Mathf.Cos(lastPsi), Mathf.Sin(lastPsi));
            Vector2 pos = new Vector2(X, Y);
            // projection of path driven from last to current positioning to tangent
            float dl = Vector2.Dot(pos - lastPos, pNorm);


            // The index advances by the projected distance over the spacing: with ds0 0.5 and dl
            // 1.2, it moves 2.4 points.
            float matchK = lastK + dl / ds0;
            // The modulo wraps the index around the closed track, behind its start as well.
            int inf = (int)((Math.Floor(matchK) % traj_len + traj_len) % traj_len);
            int sup = (inf + 1) % traj_len;      // matching
            // Fraction of the segment projected from the car. It can fall outside 0..1.
            float fac = Vector2.Dot(traj_pos[sup] - traj_pos[inf], pos - traj_pos[inf]) / ds0 / ds0;   // factor for interpolation
            Pos_On_Track = traj_pos[inf] * (1 - fac) + traj_pos[sup] * (fac);
            kappaStr = traj_kappa[inf] * (1 - fac) + traj_kappa[sup] * (fac);
            float psi_inf;
            // wrapping angles in undesirable scenarios ...
            if (traj_psi[inf] > traj_psi[sup] + Mathf.PI)
            {
                psi_inf = traj_psi[inf] - 2 * Mathf.PI;
            }
            else if (traj_psi[inf] < traj_psi[sup] - Mathf.PI)
            {
                psi_inf = traj_psi[inf] + 2 * Mathf.PI;
            }
            else
            {
                psi_inf = traj_psi[inf];
            }
            lastPsi = psi_inf * (1 - fac) + traj_psi[sup] * (fac);
            Psi = lastPsi;
            lastPos = pos;
            // The next frame starts from this interpolated index rather than from matchK.
            lastK = inf + fac;
            // lateral deviation for logging purposes
            Querablage = Vector2.Dot(Pos_On_Track - pos, new Vector2(-Mathf.Sin(Psi), Mathf.Cos(Psi)));

            // write info for offline analysis
            // lastK*ds0 approximates the arc length along the trajectory.
            info = "," + (lastK * ds0)
                + "," + X
                + "," + Y
                + "," + Psi;
            info = info + "," + Pos_On_Track.x
                + "," + Pos_On_Track.y
                + "," + Querablage
                ;
            var itmp = new UTF8Encoding(false).GetBytes(info);
            fs.Write(itmp, 0, itmp.Length);
        }
    }
}
