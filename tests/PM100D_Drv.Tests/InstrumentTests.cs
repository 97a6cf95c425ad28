/*
 * Exercises the instrument-level calls of PM100D_Drv through sessions opened by Driver.Open: the
 * identity strings, reset by call and by raw command, the error queue, raw reads, the clock, the
 * line frequency, registers and display settings. Each test opens its own session in a using
 * block, so the session is closed even when an assertion fails. Calls expected to fail go through
 * Driver.Fails, which checks the status code carried by the ExternalException and that the driver
 * supplied its own message text.
 */
using System;
using System.Text;
using Xunit;

namespace Thorlabs.PM100D.Tests
{
	/// <summary>
	/// Jobs 3 to 10: identity, reset and self-test, error queue, raw commands, clock, line frequency, registers,
	/// display.
	/// </summary>
	public class InstrumentTests
	{
		[Fact]
		public void IdentifiesMeterDriverAndSensor()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				StringBuilder manufacturer = new StringBuilder(256), device = new StringBuilder(256);
				StringBuilder serial = new StringBuilder(256), firmware = new StringBuilder(256);
				meter.identificationQuery(manufacturer, device, serial, firmware);
				Assert.Equal("Thorlabs", manufacturer.ToString());
				Assert.Equal("PM100D", device.ToString());
				Assert.Equal("P0002877", serial.ToString());

				StringBuilder driverRevision = new StringBuilder(256), firmwareRevision = new StringBuilder(256);
				// The firmware revision from revisionQuery must equal the firmware string from
				// identificationQuery, so the two queries have to agree.
				meter.revisionQuery(driverRevision, firmwareRevision);
				Assert.Contains("stand-in", driverRevision.ToString());
				Assert.Equal(firmware.ToString(), firmwareRevision.ToString());

				StringBuilder name = new StringBuilder(256), sensorSerial = new StringBuilder(256);
				StringBuilder calibration = new StringBuilder(256), message = new StringBuilder(256);
				Int16 type, subtype, flags;
				// Sensor type, subtype and flags come back as Int16 out values, and the
				// calibration text must match what getCalibrationMsg returns.
				meter.getSensorInfo(name, sensorSerial, calibration, out type, out subtype, out flags);
				meter.getCalibrationMsg(message);
				Assert.NotEqual("", name.ToString());
				Assert.Equal(PM100D_DrvConstants.SensorTypePdSingle, type);
				Assert.Equal(1, subtype);
				Assert.Equal(13, flags);
				Assert.Equal(calibration.ToString(), message.ToString());
			}
		}

		[Fact]
		public void ResetRestoresSettingsAndSelfTestPasses()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				double wavelength;
				// The wavelength is first moved away from its default of 6.35e-7 m, so reading
				// 6.35e-7 afterwards shows that reset restored it rather than leaving it
				// untouched.
				meter.setWavelength(1.064e-6);
				meter.reset();
				meter.getWavelength(PM100D_DrvConstants.AttrSetVal, out wavelength);
				Assert.Equal(6.35e-7, wavelength);

				meter.setWavelength(1.064e-6);
				// The raw command is lower case and has a trailing space and newline, so the test
				// also requires the command parser to accept that spelling.
				meter.writeRaw("*rst \n");
				meter.getWavelength(PM100D_DrvConstants.AttrSetVal, out wavelength);
				Assert.Equal(6.35e-7, wavelength);

				Int16 result;
				// Both the return status and the result code must be 0 for a passing self-test.
				Assert.Equal(0, meter.selfTest(out result));
				Assert.Equal(0, result);
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void UndefinedCommandQueuesErrorAndThrowsOnlyInErrorQueryMode(bool mode)
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				meter.errorQueryMode(mode);
				// Eleven undefined commands are sent. With error query mode on, each write throws
				// InstrumentError. With it off, each write returns 0 and the error is only queued.
				for (int i = 0; i < 11; i++)
					if (mode)
						Driver.Fails(Driver.InstrumentError, () => meter.writeRaw("FOO:BAR"));
					else
						Assert.Equal(0, meter.writeRaw("FOO:BAR"));

				Int16 status;
				Int32 number;
				StringBuilder message = new StringBuilder(256);
				// Exactly ten -113 entries come back before the queue reports 0 and "No error", so
				// the eleventh error is not read back. The status byte bit with value 4 stays set
				// while entries remain and clears once the queue is empty.
				for (int i = 0; i < 10; i++)
				{
					meter.readRegister(PM100D_DrvConstants.RegStb, out status);
					Assert.Equal(4, status & 4);
					meter.errorQuery(out number, message);
					Assert.Equal(-113, number);
					Assert.Equal("Undefined header", message.ToString());
				}
				meter.errorQuery(out number, message);
				Assert.Equal(0, number);
				Assert.Equal("No error", message.ToString());
				meter.readRegister(PM100D_DrvConstants.RegStb, out status);
				Assert.Equal(0, status & 4);
			}
		}

		[Fact]
		public void RawReplyIsReadInPiecesThenTimesOut()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				StringBuilder buffer = new StringBuilder(256);
				UInt32 count;
				// With nothing written there is no reply to return, so the read times out.
				Driver.Fails(Driver.Timeout, () => meter.readRaw(buffer, 256, out count));

				meter.writeRaw("*IDN?");
				// Asking for at most 10 characters returns exactly 10 and leaves the rest of the
				// reply pending. The next read returns the rest, and its count is the remaining
				// length.
				meter.readRaw(buffer, 10, out count);
				Assert.Equal(10u, count);
				string reply = buffer.ToString(0, 10);
				meter.readRaw(buffer, 256, out count);
				reply += buffer.ToString();
				Assert.Equal(reply.Length - 10, (int)count);
				Assert.Equal("Thorlabs,PM100D,P0002877,", reply.Substring(0, 25));
				Assert.EndsWith("\n", reply);
				// Once the whole reply has been read, a further read times out again.
				Driver.Fails(Driver.Timeout, () => meter.readRaw(buffer, 256, out count));
			}
		}

		[Fact]
		public void ClockRunsFromSetTimeAndRefusesImpossibleDates()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				Int16 year, month, day, hour, minute, second;
				// The clock starts within two seconds, either way, of the current UTC time.
				meter.getTime(out year, out month, out day, out hour, out minute, out second);
				DateTime utc = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
				Assert.InRange((DateTime.UtcNow - utc).TotalSeconds, -2, 2);

				// 2024-02-29 is accepted because 2024 is a leap year. April 31, February 29 of
				// 2023, month 13 and hour 24 are refused, and none of the refused calls may change
				// the clock.
				meter.setTime(2024, 2, 29, 23, 59, 58);
				Driver.Fails(Driver.ParamRange, () => meter.setTime(2024, 4, 31, 12, 0, 0));
				Driver.Fails(Driver.ParamRange, () => meter.setTime(2023, 2, 29, 12, 0, 0));
				Driver.Fails(Driver.ParamRange, () => meter.setTime(2024, 13, 1, 12, 0, 0));
				Driver.Fails(Driver.ParamRange, () => meter.setTime(2024, 1, 1, 24, 0, 0));
				meter.getTime(out year, out month, out day, out hour, out minute, out second);
				DateTime read = new DateTime(year, month, day, hour, minute, second);
				// The readback must lie 0 to 2 seconds after the time that was set, which shows
				// the clock keeps running from it. A rollover past midnight into March 1 is still
				// handled by the DateTime subtraction.
				Assert.InRange((read - new DateTime(2024, 2, 29, 23, 59, 58)).TotalSeconds, 0, 2);
			}
		}

		[Fact]
		public void LineFrequencyTakesOnly50Or60Or0()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				Int16 frequency;
				meter.setLineFrequency(PM100D_DrvConstants.LineFreq60);
				// 55 is refused and leaves 60 in place, and 0 is accepted as a third value.
				Driver.Fails(Driver.ParamRange, () => meter.setLineFrequency(55));
				meter.getLineFrequency(out frequency);
				Assert.Equal(60, frequency);
				meter.setLineFrequency(0);
				meter.getLineFrequency(out frequency);
				Assert.Equal(0, frequency);
			}
		}

		[Fact]
		public void RegistersReadBackAndReadingsAreNotWritable()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				Int16 value;
				// 0x1234 written to RegAuxNtr reads back unchanged, while RegQuesCond reads 0.
				meter.writeRegister(PM100D_DrvConstants.RegAuxNtr, 0x1234);
				meter.readRegister(PM100D_DrvConstants.RegAuxNtr, out value);
				Assert.Equal(0x1234, value);
				meter.readRegister(PM100D_DrvConstants.RegQuesCond, out value);
				Assert.Equal(0, value);

				// Writing RegOperEvent is refused with InvalidRegister, and register number 24 is
				// refused for both writing and reading.
				Driver.Fails(Driver.InvalidRegister, () => meter.writeRegister(PM100D_DrvConstants.RegOperEvent, 1));
				Driver.Fails(Driver.InvalidRegister, () => meter.writeRegister(24, 1));
				Driver.Fails(Driver.InvalidRegister, () => meter.readRegister(24, out value));
			}
		}

		[Fact]
		public void DisplayBrightnessAndContrastStayWithin0And1()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				double brightness, contrast;
				meter.setDispBrightness(0.25);
				meter.setDispContrast(0.75);
				// The refused 1.5 must leave the earlier 0.25 in place.
				Driver.Fails(Driver.ParamRange, () => meter.setDispBrightness(1.5));
				meter.getDispBrightness(out brightness);
				meter.getDispContrast(out contrast);
				Assert.Equal(0.25, brightness);
				Assert.Equal(0.75, contrast);
			}
		}
	}
}
