// Stand-in for the Unity player: builds the scene in code, calls Start once and Update every frame
// on each script, then OnDestroy, and lets the scene go so that the scripts' finalizers run, as when
// Unity unloads them. In place of the screen it prints what the scene shows. Run it from the project
// root, where the data files are and log.txt is written.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    static void Main(string[] args)
    {
        Console.WriteLine(Play(args.Length > 0 ? int.Parse(args[0]) : 600));
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    /// <summary>Plays the scene for the given number of frames and returns what the screen shows.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Play(int frames)
    {
        var road = BuildRoad();
        var camera = BuildCamera();
        MonoBehaviour[] scripts = { road.GetComponent<CreateRoadMesh>(), camera.GetComponent<CamGeneric>() };
        foreach (var script in scripts) Call(script, "Start");
        Time.deltaTime = 1f / Application.targetFrameRate;
        for (int frame = 0; frame < frames; frame++)
        {
            foreach (var script in scripts) Call(script, "Update");
        }
        foreach (var script in scripts) Call(script, "OnDestroy");

        var car = camera.transform;
        return car.Find("Canvas/InfoText").GetComponent<Text>().text
            + "\ncar: " + car.position + ", yaw " + car.eulerAngles.y.ToString("0.0")
            + "\nmap: LCar " + car.Find("Track/BaseOfTrack/LCar").localPosition
            + ", LCar2 " + car.Find("Track/BaseOfTrack/LCar2").localPosition
            + "\nwheel: " + car.Find("BaseOfWheel/Wheel").localEulerAngles.y.ToString("0.0")
            + "\nroad: " + road.GetComponent<MeshFilter>().mesh.vertices.Length + " vertices, "
            + road.transform.Find("Markers").childCount + " cones";
    }

    /// <summary>The road: a mesh built by CreateRoadMesh, with the cone template Markers/LPBase.</summary>
    public static GameObject BuildRoad()
    {
        var road = new GameObject("Road");
        road.AddComponent<MeshFilter>();
        road.AddComponent<CreateRoadMesh>();
        Child(Child(road, "Markers"), "LPBase");
        return road;
    }

    /// <summary>The car's camera with CamGeneric, the map's cars, the HUD text and the wheel.</summary>
    public static GameObject BuildCamera()
    {
        var camera = new GameObject("Camera");
        camera.AddComponent<CamGeneric>();
        var map = Child(Child(camera, "Track"), "BaseOfTrack");
        Child(map, "LCar");
        Child(map, "LCar2");
        Child(Child(camera, "Canvas"), "InfoText").AddComponent<Text>();
        Child(Child(camera, "BaseOfWheel"), "Wheel");
        return camera;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>Calls a script's message method, as Unity does, when the script has one.</summary>
    public static void Call(MonoBehaviour script, string message)
    {
        script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
    }
}
