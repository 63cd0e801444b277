using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System;

/// <summary>
/// Base connector: a fixed steering of -0.01 and speed 20. readIn always reports true.
/// </summary>
public class CtrlIn{
    /*
     * Is just a base class implementing the KS output of the deal.
     * Override readIn/writeOut to use a different "connector".
     */
    public float delta;
    public float vFzg;

    public CtrlIn()
    {
        delta = -.01f;
        vFzg = 20f;
    }

    public virtual bool readIn()
    {
        return true;
    }
    public virtual void writeOut(float y, float kappaStr)
    { }
}

public class CtrlInUDP : CtrlIn
{
    /* 
     * Implementation using UDP "connector"
     */
    UdpClient client;
    IPEndPoint epIn, epOut;
    /// <summary>
    /// Four floats make one 16-byte packet.
    /// </summary>
    static int NUM_OUT = 4;
    byte[] tmp = new byte[NUM_OUT * 4];
    float[] outbuf = new float[NUM_OUT];

    public CtrlInUDP()
    {
        delta = .0f;
        vFzg = 20f;
        // IP etc
        client = new UdpClient(8051);
        // Receive waits at most 100 ms. On timeout readIn logs the exception and returns false.
        client.Client.ReceiveTimeout = 100;
        // The socket's own finalizer would close it before the last packet is sent from ours; its
        // handle is still closed after that.
        GC.SuppressFinalize(client.Client);
        epOut = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 8052);
        epIn = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 8080);
        // After connecting, queued packets are drained until one receive times out, then a zero
        // packet is sent.
        client.Connect(epOut);

        // read input until no new messages ...
        while (readIn());

        // ... and go.
        outbuf[0] = .0f;
        outbuf[1] = .0f;
        outbuf[2] = .0f;
        outbuf[3] = .0f;
        Buffer.BlockCopy(outbuf, 0, tmp, 0, NUM_OUT * 4);
        client.Send(tmp, NUM_OUT * 4);
    }

    public override bool readIn()
    {
        byte[] inbuf;
        bool received = false;
        try
        {
            inbuf = client.Receive(ref epIn);
            // Only the first 4 bytes are read, as a float in machine byte order. Speed is never
            // received.
            delta = BitConverter.ToSingle(inbuf, 0);
            received = true;
        }
        catch(SocketException e)
        {
            Debug.Log(e.ToString());
        }
        Console.WriteLine("read");
        return received;
    }

    public override void writeOut(float y, float kappaStr)
    {
        outbuf[0] = y;
        outbuf[1] = kappaStr;
        outbuf[2] = .0f;
        outbuf[3] = .0f;
        Buffer.BlockCopy(outbuf, 0, tmp, 0, NUM_OUT * 4);
        client.Send(tmp, NUM_OUT * 4);
    }

    /// <summary>
    /// The finalizer runs at garbage collection and sends 2.5 on all four channels.
    /// </summary>
    ~CtrlInUDP()
    {
        outbuf[0] = 2.5f;
        outbuf[1] = 2.5f;
        outbuf[2] = 2.5f;
        outbuf[3] = 2.5f;
        Buffer.BlockCopy(outbuf, 0, tmp, 0, NUM_OUT * 4);
        client.Send(tmp, NUM_OUT * 4);
    }
}
