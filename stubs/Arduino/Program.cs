// Stand-in for the Arduino board of the brewing rig, for trying Brew Logic without it. It
// answers the window's serial frames on the port named by its first argument (COM5 when none is
// given) and computes the temperature from the heater and fan it is sent; it drives no hardware.
using System;
using System.Globalization;
using System.IO.Ports;
using System.Text;

namespace Brew_Logic
{
    class Program
    {
        static void Main(string[] args)
        {
            SerialPort port = new SerialPort(args.Length > 0 ? args[0] : "COM5", 9600);
            port.Open();

            bool pump = false, fan = false;
            double heater = 0, temperature = 20.0;
            StringBuilder frame = null; // null while outside a frame

            while (true)
            {
                char c = (char)port.ReadChar(); // frames come back to back, with no line ends
                if (c == '<') { frame = new StringBuilder(); continue; }
                if (frame == null) continue;
                if (c != '>') { frame.Append(c); continue; }

                string[] parts = frame.ToString().Split(new[] { ',' }, 2);
                frame = null;
                switch (parts[0])
                {
                    case "1":
                        pump = !pump;
                        Console.WriteLine("pump " + (pump ? "on" : "off"));
                        break;
                    case "2":
                        fan = !fan;
                        Console.WriteLine("fan " + (fan ? "on" : "off"));
                        break;
                    case "3":
                        // one step: the heater warms the wort, and it cools back toward 20, faster with the fan on
                        temperature += heater / 255 * 2 - (temperature - 20) * (fan ? 0.1 : 0.05);
                        string line = temperature.ToString("0.00", CultureInfo.InvariantCulture);
                        port.Write(line + "\r\n");
                        Console.WriteLine("temperature " + line);
                        break;
                    case "4":
                        heater = Convert.ToDouble(parts[1], CultureInfo.InvariantCulture);
                        Console.WriteLine("heater " + heater.ToString(CultureInfo.InvariantCulture));
                        break;
                }
            }
        }
    }
}
