// Stand-in for the steering rig, a device: answers every packet of the simulation with a steering
// angle in radians, one float in machine byte order, taken from the command line in turn, the last
// one repeated (0 when none is given). Prints each packet's four floats as a line, and ends when no
// packet has come for 5 seconds after the first one.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;

public static class Rig
{
    static void Main(string[] args)
    {
        var angles = args.Select(a => float.Parse(a, CultureInfo.InvariantCulture)).DefaultIfEmpty(0f).ToArray();
        var rig = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8052));
        var simulation = new IPEndPoint(IPAddress.Loopback, 8051);
        var from = new IPEndPoint(IPAddress.Any, 0);
        for (int n = 0; ; n++)
        {
            byte[] packet;
            try
            {
                packet = rig.Receive(ref from);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                return;
            }
            rig.Client.ReceiveTimeout = 5000;
            var values = new float[packet.Length / 4];
            Buffer.BlockCopy(packet, 0, values, 0, values.Length * 4);
            Console.WriteLine(string.Join(" ", values.Select(v => v.ToString("0.0000", CultureInfo.InvariantCulture))));
            rig.Send(BitConverter.GetBytes(angles[Math.Min(n, angles.Length - 1)]), 4, simulation);
        }
    }
}
