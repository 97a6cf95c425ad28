using System;
using System.Text;
using System.Runtime.InteropServices;
using Thorlabs.PM100D;

namespace PowerReading
{
	/// <summary>
	/// Opens the power meter named by the first argument, prints its identity, sets the wavelength given in nm
	/// by the second argument and prints one power reading in W.
	/// Usage: PowerReading USB0::&lt;vendor&gt;::&lt;product&gt;::&lt;serial&gt;::INSTR &lt;wavelength in nm&gt;
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Usage: PowerReading <resource name> <wavelength in nm>");
				return 2;
			}
			try
			{
				using (PM100D_Drv meter = new PM100D_Drv(args[0], true, false))
				{
					StringBuilder manufacturer = new StringBuilder(256), device = new StringBuilder(256);
					StringBuilder serial = new StringBuilder(256), firmware = new StringBuilder(256);
					meter.identificationQuery(manufacturer, device, serial, firmware);
					Console.WriteLine("Manufacturer: {0}", manufacturer);
					Console.WriteLine("Device:       {0}", device);
					Console.WriteLine("Serial:       {0}", serial);
					Console.WriteLine("Firmware:     {0}", firmware);

					meter.setWavelength(double.Parse(args[1]) * 1e-9);
					double power;
					meter.measPower(out power);
					Console.WriteLine("Power:        {0} W", power);
				}
				return 0;
			}
			catch (ExternalException e)
			{
				Console.Error.WriteLine("Driver error {0}: {1}", e.ErrorCode, e.Message);
				return 1;
			}
		}
	}
}
