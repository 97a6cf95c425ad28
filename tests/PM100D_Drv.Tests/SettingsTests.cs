/*
 * Table-driven checks of the settings. Three dictionaries map each setting name to delegates that
 * call its setter and getter, together with its expected limits, defaults or boundary values.
 * MemberData properties turn the dictionary keys into theory cases, so a setting is covered by
 * adding one entry. Ranged settings are read through an attribute (set, min, max, default), while
 * on/off and whole-number settings are read directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Thorlabs.PM100D.Tests
{
	/// <summary>
	/// Jobs 11 to 23: the measurement settings, their ranges, attributes and defaults.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>
		/// These delegate types let a single lambda per setting adapt PM100D_Drv methods that have
		/// out parameters, which Func and Action cannot express.
		/// </summary>
		delegate int Setter(PM100D_Drv meter, double value);
		delegate int Getter(PM100D_Drv meter, Int16 attribute, out double value);
		delegate int StateSetter(PM100D_Drv meter, bool value);
		delegate int StateGetter(PM100D_Drv meter, out bool value);
		delegate int CodeGetter(PM100D_Drv meter, out Int16 value);

		/// <summary>
		/// The settings read with an attribute: name, setter, getter, min, max, default, a value inside and one
		/// just outside the range.
		/// </summary>
		static readonly Dictionary<string, (Setter set, Getter get, double min, double max, double dflt, double inside, double outside)> Ranged = new()
		{
			["Attenuation"] = ((m, v) => m.setAttenuation(v), (PM100D_Drv m, Int16 a, out double v) => m.getAttenuation(a, out v), -100, 999.999999, 0, 10, -100.5),
			["BeamDia"] = ((m, v) => m.setBeamDia(v), (PM100D_Drv m, Int16 a, out double v) => m.getBeamDia(a, out v), 1e-4, 1e-2, 1e-3, 5e-3, 1.1e-2),
			["Wavelength"] = ((m, v) => m.setWavelength(v), (PM100D_Drv m, Int16 a, out double v) => m.getWavelength(a, out v), 1.18e-10, 1.5e-5, 6.35e-7, 1.55e-6, 1.6e-5),
			["PhotodiodeResponsivity"] = ((m, v) => m.setPhotodiodeResponsivity(v), (PM100D_Drv m, Int16 a, out double v) => m.getPhotodiodeResponsivity(a, out v), 1e-4, 2, 0.5, 0.8, 2.1),
			["ThermopileResponsivity"] = ((m, v) => m.setThermopileResponsivity(v), (PM100D_Drv m, Int16 a, out double v) => m.getThermopileResponsivity(a, out v), 0.01, 1000, 1, 0.25, 0.005),
			["PyrosensorResponsivity"] = ((m, v) => m.setPyrosensorResponsivity(v), (PM100D_Drv m, Int16 a, out double v) => m.getPyrosensorResponsivity(a, out v), 0.001, 1000, 1, 12, 1001),
			["EnergyRange"] = ((m, v) => m.setEnergyRange(v), (PM100D_Drv m, Int16 a, out double v) => m.getEnergyRange(a, out v), 0, 10, 1, 0.5, 10.5),
			["EnergyRef"] = ((m, v) => m.setEnergyRef(v), (PM100D_Drv m, Int16 a, out double v) => m.getEnergyRef(a, out v), -50, 50, 0, -20, 51),
			["PowerRange"] = ((m, v) => m.setPowerRange(v), (PM100D_Drv m, Int16 a, out double v) => m.getPowerRange(a, out v), 0, 10, 10, 0.1, -0.1),
			["PowerRef"] = ((m, v) => m.setPowerRef(v), (PM100D_Drv m, Int16 a, out double v) => m.getPowerRef(a, out v), -150, 150, 0, 75, 151),
			["PeakThreshold"] = ((m, v) => m.setPeakThreshold(v), (PM100D_Drv m, Int16 a, out double v) => m.getPeakThreshold(a, out v), 0, 1200, 0, 600, 1201),
			["AccelTau"] = ((m, v) => m.setAccelTau(v), (PM100D_Drv m, Int16 a, out double v) => m.getAccelTau(a, out v), 0.07, 0.2, 0.1, 0.2, 0.15),
		};

		/// <summary>
		/// Yields one object[] per key, as MemberData expects, and the theory then looks the entry
		/// up by name.
		/// </summary>
		public static IEnumerable<object[]> RangedNames => Ranged.Keys.Select(name => new object[] { name });

		[Theory]
		[MemberData(nameof(RangedNames))]
		public void RangedSettingReadsBackLimitsDefaultAndRefusesOutside(string name)
		{
			var s = Ranged[name];
			using (PM100D_Drv meter = Driver.Open())
			{
				double value;
				// Limits and defaults are compared with exact equality, so the getter must return
				// exactly these doubles.
				s.get(meter, PM100D_DrvConstants.AttrMinVal, out value);
				Assert.Equal(s.min, value);
				s.get(meter, PM100D_DrvConstants.AttrMaxVal, out value);
				Assert.Equal(s.max, value);
				s.get(meter, PM100D_DrvConstants.AttrDfltVal, out value);
				Assert.Equal(s.dflt, value);

				// The inside value is set before the outside one is tried, so reading AttrSetVal
				// afterwards checks that the refused set left the previous value in place.
				s.set(meter, s.inside);
				Driver.Fails(Driver.ParamRange, () => s.set(meter, s.outside));
				s.get(meter, PM100D_DrvConstants.AttrSetVal, out value);
				Assert.Equal(s.inside, value);

				// Reset must restore each setting to the same default that AttrDfltVal reports.
				meter.reset();
				s.get(meter, PM100D_DrvConstants.AttrSetVal, out value);
				Assert.Equal(s.dflt, value);
			}
		}

		[Fact]
		public void AttributeOutsideZeroToThreeThrowsInvalidAttribute()
		{
			// Attribute 4 is refused with InvalidAttr; this is checked on the wavelength getter
			// only.
			using (PM100D_Drv meter = Driver.Open())
				Driver.Fails(Driver.InvalidAttr, () => meter.getWavelength(4, out _));
		}

		static readonly Dictionary<string, (StateSetter set, StateGetter get, bool dflt)> States = new()
		{
			["EnergyRefState"] = ((m, v) => m.setEnergyRefState(v), (PM100D_Drv m, out bool v) => m.getEnergyRefState(out v), false),
			["PowerAutoRange"] = ((m, v) => m.setPowerAutoRange(v), (PM100D_Drv m, out bool v) => m.getPowerAutorange(out v), true),
			["PowerRefState"] = ((m, v) => m.setPowerRefState(v), (PM100D_Drv m, out bool v) => m.getPowerRefState(out v), false),
			["InputFilterState"] = ((m, v) => m.setInputFilterState(v), (PM100D_Drv m, out bool v) => m.getInputFilterState(out v), false),
			["AccelState"] = ((m, v) => m.setAccelState(v), (PM100D_Drv m, out bool v) => m.getAccelState(out v), false),
			["AccelMode"] = ((m, v) => m.setAccelMode(v), (PM100D_Drv m, out bool v) => m.getAccelMode(out v), false),
		};

		public static IEnumerable<object[]> StateNames => States.Keys.Select(name => new object[] { name });

		[Theory]
		[MemberData(nameof(StateNames))]
		public void OnOffStateTogglesFromItsDefault(string name)
		{
			// The default is read on a fresh session before any change, then the opposite state is
			// set and must read back.
			var s = States[name];
			using (PM100D_Drv meter = Driver.Open())
			{
				bool state;
				s.get(meter, out state);
				Assert.Equal(s.dflt, state);
				s.set(meter, !s.dflt);
				s.get(meter, out state);
				Assert.Equal(!s.dflt, state);
			}
		}

		/// <summary>
		/// The settings that are whole numbers: name, setter, getter, a value inside and the two just outside the range.
		/// </summary>
		static readonly Dictionary<string, (Func<PM100D_Drv, Int16, int> set, CodeGetter get, Int16 inside, Int16 below, Int16 above)> Codes = new()
		{
			["AvgCnt"] = ((m, v) => m.setAvgCnt(v), (PM100D_Drv m, out Int16 v) => m.getAvgCnt(out v), 1000, 0, 1001),
			["PowerUnit"] = ((m, v) => m.setPowerUnit(v), (PM100D_Drv m, out Int16 v) => m.getPowerUnit(out v), PM100D_DrvConstants.PowerUnitDbm, -1, 2),
			["InputAdapterType"] = ((m, v) => m.setInputAdapterType(v), (PM100D_Drv m, out Int16 v) => m.getInputAdapterType(out v), 3, -1, 4),
		};

		public static IEnumerable<object[]> CodeNames => Codes.Keys.Select(name => new object[] { name });

		[Theory]
		[MemberData(nameof(CodeNames))]
		public void WholeNumberSettingReadsBackAndRefusesOutside(string name)
		{
			var s = Codes[name];
			using (PM100D_Drv meter = Driver.Open())
			{
				Int16 value;
				// below and above lie just outside the range on each side. For example, AvgCnt
				// accepts 1000 but refuses 0 and 1001. Both refusals must leave the inside value
				// in place.
				s.set(meter, s.inside);
				Driver.Fails(Driver.ParamRange, () => s.set(meter, s.below));
				Driver.Fails(Driver.ParamRange, () => s.set(meter, s.above));
				s.get(meter, out value);
				Assert.Equal(s.inside, value);
			}
		}

		[Fact]
		public void FrequencyRangeIs0To100kHz()
		{
			using (PM100D_Drv meter = Driver.Open())
			{
				double lower, upper;
				// The frequency range is read as a fixed pair of 0 and 100000 Hz, with no
				// attribute.
				meter.getFreqRange(out lower, out upper);
				Assert.Equal(0, lower);
				Assert.Equal(100000, upper);
			}
		}
	}
}
