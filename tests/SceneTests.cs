/*
 * One test plays 30 frames while a task stands in for the rig on port 8052, recording packets and
 * answering each with 0.08. It then checks the screen, each log.txt row against its packet, and
 * the packet sent by the finalizer. The other test starts only the road script and compares the
 * mesh and cones with the track files' line counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class SceneTests
{
    static float[] Floats(byte[] packet)
    {
        var values = new float[packet.Length / 4];
        Buffer.BlockCopy(packet, 0, values, 0, packet.Length);
        return values;
    }

    // The only test that makes a CtrlInUDP: it holds port 8051 until it is finalized.
    [Fact]
    public async Task DriveAnswersTheRigAndLogsEveryFrame()
    {
        const int frames = 30;
        using var rig = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8052));
        // If packets stop coming, Receive throws after 5 seconds and the await below fails the
        // test instead of hanging.
        rig.Client.ReceiveTimeout = 5000;
        var packets = new List<float[]>();
        var answering = Task.Run(() =>
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            // Takes frames + 1 packets: packets[0] must be all zeros, and packets[k] matches log
            // row k for k from 1 to frames.
            for (int n = 0; n <= frames; n++)
            {
                packets.Add(Floats(rig.Receive(ref from)));
                rig.Send(BitConverter.GetBytes(0.08f), 4, new IPEndPoint(IPAddress.Loopback, 8051));
            }
        });

        var screen = Player.Play(frames);
        await answering;

        Assert.StartsWith("FPS: 60.0\n", screen);
        Assert.Equal(new float[4], packets[0]);
        var rows = File.ReadAllLines("log.txt").Select(l => l.Split(',')).ToArray();
        Assert.Equal(frames, rows.Length);
        for (int frame = 1; frame <= frames; frame++)
        {
            var row = rows[frame - 1];
            Assert.Equal(12, row.Length);
            Assert.Equal(frame < 10, row[4] == "0" && row[5] == "0");
            Assert.Equal(-float.Parse(row[9], CultureInfo.InvariantCulture), packets[frame][0]);
            Assert.Equal(0.02f, packets[frame][1], 5);
        }
        Assert.Equal("0.08", rows[frames - 1][10]);

        // Play has stopped and the scene is gone: CtrlInUDP's finalizer sends its last packet.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        var from = new IPEndPoint(IPAddress.Any, 0);
        Assert.Equal(new[] { 2.5f, 2.5f, 2.5f, 2.5f }, Floats(rig.Receive(ref from)));
    }

    [Fact]
    public void RoadMeshAndConesFollowTheTrackFiles()
    {
        var road = Player.BuildRoad();
        Player.Call(road.GetComponent<CreateRoadMesh>(), "Start");

        var mesh = road.GetComponent<MeshFilter>().mesh;
        int vertices = File.ReadAllLines("track_vertices.txt").Length;
        Assert.Equal(vertices, mesh.vertices.Length);
        Assert.Equal(vertices, mesh.uv.Length);
        Assert.Equal(3 * File.ReadAllLines("track_triangles.txt").Length, mesh.triangles.Length);
        var markers = road.transform.Find("Markers");
        // Two cones per started block of 250 trajectory lines: 600 lines give (600 + 249) / 250 =
        // 3 blocks, so 6 cones.
        Assert.Equal(2 * ((File.ReadAllLines("track_trajectory.txt").Length + 249) / 250), markers.childCount);
        // The LPBase template is gone from Markers once Start has run.
        Assert.Null(markers.Find("LPBase"));
    }
}
