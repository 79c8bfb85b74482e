// The phone as a program: KEY=VALUE arguments are the launch intent's extras (as from a tapped
// notification); each line of standard input is a command (see Phone.Execute).
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new Phone();
            phone.Closed += (sender, e) => Environment.Exit(0);
            phone.Start(args);
            string line;
            while (!phone.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                    phone.Execute(line);
            }
            return 0;
        }
    }
}
