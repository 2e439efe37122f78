// Stand-in for the poker client's pipe writer: connects to the program's named pipe and sends each
// non-empty line of a file as one message, its UTF-8 bytes followed by one NUL byte.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("Usage: PokerClient.exe PIPE-NAME FILE");
            return 2;
        }
        var lines = File.ReadAllLines(args[1]).Where(line => line.Trim().Length > 0).ToArray();
        using (var pipe = new NamedPipeClientStream(".", args[0], PipeDirection.Out))
        {
            pipe.Connect(10000);
            foreach (string line in lines)
            {
                byte[] message = Encoding.UTF8.GetBytes(line + "\0");
                pipe.Write(message, 0, message.Length);
            }
            pipe.Flush();
        }
        Console.WriteLine("Sent " + lines.Length + " messages to " + args[0] + ".");
        return 0;
    }
}
