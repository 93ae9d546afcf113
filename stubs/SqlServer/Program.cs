// A stand-in for SQL Server: listens on 127.0.0.1 at the port given as the first argument.
using System;
using System.Threading;
using Calritra.Stubs.SqlServer;

var server = new TdsServer(int.Parse(args[0]));
server.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{server.Port}");
Thread.Sleep(Timeout.Infinite);
