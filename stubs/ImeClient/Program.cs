// Stands in for the native IME client (a TSF DLL, not part of this source) that connects to the front end
// on 127.0.0.1:1337. Each stdin line goes out as one UTF-8 message ending in ';'; each reply is printed,
// "SS …;" decoded as UTF-16 (it starts with bytes 53 00), the others (IP, TF, CW) as UTF-8.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
socket.Connect(args.Length > 0 ? args[0] : "127.0.0.1", args.Length > 1 ? int.Parse(args[1]) : 1337);
Console.OutputEncoding = Encoding.UTF8;

// The server splits on ';', so the terminator keeps messages apart when they arrive in one receive.
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        socket.Send(Encoding.UTF8.GetBytes(line.TrimEnd(';') + ";"));
    }
    Environment.Exit(0);
}) { IsBackground = true }.Start();

var buffer = new List<byte>();
var chunk = new byte[10000];
while (true)
{
    int n;
    try
    {
        n = socket.Receive(chunk);
    }
    catch (SocketException)
    {
        n = 0;
    }
    if (n == 0)
    {
        break;
    }
    buffer.AddRange(chunk.Take(n));
    while (true)
    {
        bool wide = buffer.Count > 1 && buffer[0] == 0x53 && buffer[1] == 0;
        int step = wide ? 2 : 1;
        int end = -1;
        for (int i = 0; i + step <= buffer.Count; i += step)
        {
            if (buffer[i] == ';' && (!wide || buffer[i + 1] == 0))
            {
                end = i + step;
                break;
            }
        }
        if (end < 0)
        {
            break;
        }
        Console.WriteLine((wide ? Encoding.Unicode : Encoding.UTF8).GetString(buffer.ToArray(), 0, end));
        buffer.RemoveRange(0, end);
    }
}
Console.Error.WriteLine("connection closed");
