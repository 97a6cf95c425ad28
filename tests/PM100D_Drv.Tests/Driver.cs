using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Xunit;

// The light on the stand-in's sensor is process-wide (its environment), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Thorlabs.PM100D.Tests
{
	/// <summary>
	/// What the tests share: the stand-in driver's status codes (stubs/PM100D_Drv_32.c), a resource name,
	/// and the light on the sensor.
	/// </summary>
	static class Driver
	{
		public const int InvalidSession = -1001;
		public const int ResourceNotFound = -1002;
		public const int NotSupported = -1003;
		public const int ParamRange = -1004;
		public const int InvalidAttr = -1005;
		public const int InvalidRegister = -1006;
		public const int Timeout = -1007;
		public const int InstrumentError = -1008;

		public const string Resource = "USB0::25475::0x100B::P0002877::INSTR";

		public static PM100D_Drv Open()
		{
			return new PM100D_Drv(Resource, true, false);
		}

		/// <summary>
		/// Asserts that the call throws the driver's status as an ExternalException carrying the driver's text.
		/// </summary>
		public static ExternalException Fails(int status, Action call)
		{
			ExternalException e = Assert.Throws<ExternalException>(call);
			Assert.Equal(status, e.ErrorCode);
			Assert.DoesNotContain("Unknown status", e.Message);
			return e;
		}

		[DllImport("libc.so.6")]
		static extern int setenv(string name, string value, int overwrite);

		/// <summary>
		/// Sets the light the stand-in reads at each measurement; .NET's own environment does not reach it.
		/// </summary>
		public static void SetLight(double watts, double hertz)
		{
			setenv("PM100D_STANDIN_POWER", watts.ToString("R", CultureInfo.InvariantCulture), 1);
			setenv("PM100D_STANDIN_FREQ", hertz.ToString("R", CultureInfo.InvariantCulture), 1);
		}
	}
}
