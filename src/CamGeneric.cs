/*
 * Each frame this script reads a steering value through the UDP input connector, turns it into a
 * curvature with the ESM filter, and dead-reckons the planar position X, Y and heading Psi from
 * it. It then matches that position on the Track, sends the negated lateral offset and the track
 * curvature back through the connector, and moves the camera, the two map markers and the steering
 * wheel. It also appends one comma-separated line per frame to log.txt. Start must run first,
 * because it creates the log stream, the track and the connector that Update uses.
 */
using System.IO;
using System.Net.Sockets;
using System;
using System.Text;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class CamGeneric : MonoBehaviour {
  private GameObject LCar, LCar2, Wheel;
  private Text InfoTxt;
  private float H;      // Schrittweite Integration
  private float X, Y, Psi;
  private long cnt = 0;
  private Track track;

  // all these for the ESM
  private ESM esm = new ESM();

  // input (AC or whatever)
  private CtrlIn input;

  private float sa_filt;

  // for logging
  private FileStream fs;

  void Start () {
    // Invariant culture keeps float text using '.' so it does not clash with the commas separating
    // log fields.
    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

    QualitySettings.vSyncCount = 0;
    Application.targetFrameRate = 60;

    fs = File.Create("log.txt");

    track = new Track();

    LCar = gameObject.transform.Find("Track/BaseOfTrack/LCar").gameObject;
    LCar2 = gameObject.transform.Find("Track/BaseOfTrack/LCar2").gameObject;
    InfoTxt = gameObject.transform.Find("Canvas/InfoText").GetComponent<Text>();
    Wheel = gameObject.transform.Find("BaseOfWheel/Wheel").gameObject;

    input = new CtrlInUDP();
  }

  // Update is called once per frame
  void Update ()
  {
    // original Eigenlenkgradient ESM
    // derived sps eqn from PhD thesis

    var renderFPS = 1f / Time.deltaTime;

    cnt++;

    // The log line is built in pieces: cnt, aY and vFzg here, then the Track fields, then delta
    // and FPS, then the newline.
    byte[] info = new UTF8Encoding(false).GetBytes(cnt.ToString());
    fs.Write(info, 0, info.Length);

    Console.WriteLine("read");
    input.readIn();

    // update eigenlenkgradient
    var aY = esm.update(input.delta) / input.vFzg;

    info = new UTF8Encoding(false).GetBytes("," + aY.ToString() + "," + input.vFzg.ToString());
    fs.Write(info, 0, info.Length);

    // Frames 1 to 9 only seed the filters and leave the pose at the origin, although the ESM still
    // advances on every call.
    if (cnt < 10)
    {
        H = Time.deltaTime;
        sa_filt = input.delta;
    }
    else
    {
        var archLength = input.vFzg * Time.deltaTime;
        X += Mathf.Cos(Psi) * archLength;
        Y += Mathf.Sin(Psi) * archLength;
        // aY acts as path curvature: at vFzg 20 and 1/60 s, the arc is 0.333, and aY 0.01 turns
        // Psi by 0.0033 rad.
        Psi += archLength * aY;

        H = .98f * H + .02f * Time.deltaTime;

        // A low-pass filter with weight 0.05 on the new value smooths the steering shown on the
        // wheel.
        sa_filt = .95f * sa_filt + .05f * input.delta;
    }

    track.find_me_on_track(X, Y, fs);

    input.writeOut(-track.Querablage, track.kappaStr);

    transform.position = new Vector3(X, 1f, Y);
    // Psi is in radians, counter-clockwise from x, while Unity yaw is in degrees and clockwise, so
    // the sign flips; Psi 0 gives yaw 90.
    transform.eulerAngles = new Vector3(0, -(float)(Psi / Math.PI * 180) + 90, 0);

    LCar.transform.localPosition = new Vector3(-X * (5f / 350f), 0f, -Y * 0.018294118f);
    LCar2.transform.localPosition = new Vector3(-track.Pos_On_Track.x * (5f / 350f), 0f, -track.Pos_On_Track.y * 0.018294118f);

    Wheel.transform.localEulerAngles = new Vector3(0, (float)(-sa_filt * 14d * 180d / Math.PI), 0);

    InfoTxt.text = "FPS: " + renderFPS.ToString("00.0")
      + "\naY: " + (aY * 400).ToString("0.0")
      + "\ndY: " + (-track.Querablage).ToString("0.00")
      ;

    info = new UTF8Encoding(false).GetBytes("," + input.delta.ToString() + "," + renderFPS.ToString());
    fs.Write(info, 0, info.Length);

    info = new UTF8Encoding(false).GetBytes(Environment.NewLine);
    fs.Write(info, 0, info.Length);
  }

  void OnDestroy()
  {
    fs.Close();
  }
}
