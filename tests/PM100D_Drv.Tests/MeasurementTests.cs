/*
 * Checks measurement results against the light set through Driver.SetLight, which each test sets
 * before opening its session and may change partway through. The expected values are derived from
 * the set watts and hertz. Because the light is process-wide, these tests depend on the
 * assembly-wide setting that turns off parallel test runs.
 */
using System;
using System.Threading;
using Xunit;

namespace Thorlabs.PM100D.Tests
{
	/// <summary>
	/// Jobs 24 to 26: measurements computed from the light on the sensor, and the dark offset adjustment.
	/// </summary>
	public class MeasurementTests
	{
		[Fact]
		public void PowerFollowsAttenuationUnitAndReference()
		{
			Driver.SetLight(0.002, 0);
			using (PM100D_Drv meter = Driver.Open())
			{
				double power;
				// The power reference of 3 has no effect until setPowerRefState(true), so 2 mW
				// first reads as 0.002 W. Attenuation 10 raises this to 0.02 W, which is 20 mW, or
				// 10·log10(20) ≈ 13.01 dBm, and the reference then takes 3 off that.
				meter.setPowerRef(3);
				meter.measPower(out power);
				Assert.Equal(0.002, power, 12);
				meter.setAttenuation(10);
				meter.measPower(out power);
				Assert.Equal(0.02, power, 12);
				meter.setPowerUnit(PM100D_DrvConstants.PowerUnitDbm);
				meter.measPower(out power);
				Assert.Equal(10 * Math.Log10(20), power, 9);
				meter.setPowerRefState(true);
				meter.measPower(out power);
				Assert.Equal(10 * Math.Log10(20) - 3, power, 9);

				Driver.SetLight(0, 0);
				// With zero light there is no dBm value, since the logarithm of zero is undefined,
				// so the measurement is refused with ParamRange.
				Driver.Fails(Driver.ParamRange, () => meter.measPower(out power));
			}
		}

		[Fact]
		public void PowerDensityDividesByBeamArea()
		{
			Driver.SetLight(0.002, 0);
			using (PM100D_Drv meter = Driver.Open())
			{
				double density;
				meter.setBeamDia(2e-3);
				meter.measPowerDens(out density);
				// A 2 mm diameter gives an area of π·(1e-3)² = π·1e-6 m², so the density is 0.002
				// / (π·1e-6) ≈ 636.6 W/m².
				Assert.Equal(0.002 / (Math.PI * 1e-6), density, 6);
			}
		}

		[Fact]
		public void EnergyAndFrequencyFollowThePulseRate()
		{
			Driver.SetLight(0.002, 1000);
			using (PM100D_Drv meter = Driver.Open())
			{
				double energy, density, frequency;
				meter.measFreq(out frequency);
				Assert.Equal(1000, frequency);
				meter.setBeamDia(2e-3);
				meter.setEnergyRef(1e-6);
				meter.measEnergyDens(out density);
				// Energy per pulse is power divided by pulse rate: 0.002 W / 1000 Hz = 2e-6 J. The
				// 1e-6 J reference is only subtracted after setEnergyRefState(true).
				Assert.Equal(2e-6 / (Math.PI * 1e-6), density, 9);
				meter.measEnergy(out energy);
				Assert.Equal(2e-6, energy, 15);
				meter.setEnergyRefState(true);
				meter.measEnergy(out energy);
				Assert.Equal(1e-6, energy, 15);

				Driver.SetLight(0.002, 0);
				// At a rate of 0 there are no pulses, so the energy measurement times out.
				Driver.Fails(Driver.Timeout, () => meter.measEnergy(out energy));
			}
		}

		[Fact]
		public void DarkAdjustmentTakesTheLightAsOffsetUnlessCancelled()
		{
			Driver.SetLight(0.002, 0);
			using (PM100D_Drv meter = Driver.Open())
			{
				Int16 state;
				double offset, power;
				meter.startDarkAdjust();
				meter.getDarkAdjustState(out state);
				Assert.Equal(1, state);
				// The adjustment reports state 1 while it runs and 0 after 600 ms. The 2 mW of
				// light then becomes the offset, so power reads 0.
				Thread.Sleep(600);
				meter.getDarkAdjustState(out state);
				Assert.Equal(0, state);
				meter.getDarkOffset(out offset);
				Assert.Equal(0.002, offset);
				meter.measPower(out power);
				Assert.Equal(0, power);

				Driver.SetLight(0.005, 0);
				meter.startDarkAdjust();
				// A cancelled adjustment keeps the earlier 0.002 offset rather than taking the new
				// 5 mW, and reset clears the offset to 0.
				meter.cancelDarkAdjust();
				meter.getDarkAdjustState(out state);
				Assert.Equal(0, state);
				Thread.Sleep(600);
				meter.getDarkOffset(out offset);
				Assert.Equal(0.002, offset);
				meter.reset();
				meter.getDarkOffset(out offset);
				Assert.Equal(0, offset);
			}
		}
	}
}
