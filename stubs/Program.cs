// FTU stand-in: a stand-in for the feeder terminal unit, which these machines lack. It listens on
// 127.0.0.1 and answers the tool in one protocol: FtuStandIn PROTOCOL PORT [name=value ...].
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace FtuStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: FtuStandIn 101|101F|104|DNP3|MODBUS PORT [name=value ...]");
                return 1;
            }
            Device.init(args);

            string protocol = args[0].ToUpper();
            Slave slave;
            if (protocol == "101" || protocol == "101F")
                slave = new Slave101(protocol == "101");
            else if (protocol == "104")
                slave = new Slave104();
            else if (protocol == "DNP3")
                slave = new SlaveDnp3();
            else
                slave = new SlaveModbus();

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            Console.WriteLine("FTU stand-in (stands in for the feeder terminal unit): " + protocol + " on 127.0.0.1:" + args[1]);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        slave.serve(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
    }
}
