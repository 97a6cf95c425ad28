using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Thorlabs.PM100D 
{
	/// <summary>
	/// PM100D_Drv implements instrument driver for the PM100D
	/// </summary>
	public class PM100D_Drv: IDisposable
	{
		# region Member Variables
		/// <summary>
		/// Holds the driver session for the lifetime of this object. Every wrapper method passes it
		/// to the driver, and it is IntPtr.Zero after Dispose.
		/// </summary>
		HandleRef _handle;
		# endregion

		# region Destructor (requires if Dispose() Method is used)
        /// <summary>
        /// Finalizer for this class.
        /// </summary>
		~PM100D_Drv()
		{
			// Runs only if Dispose was never called. It closes the session on the finalizer
			// thread, at a time the GC chooses.
			Dispose(false);
		}
        /// <summary>
        /// The flag starts true and is cleared only once a session handle is held. If the opening
        /// constructor throws, the finalizer still runs on the half-built object, and this initial
        /// value keeps it from closing a session that was never opened.
        /// </summary>
        private bool _disposed = true;
		# endregion

		# region Constructor
		/// <summary>
		/// Creates a new instrument driver for an already opened instrument session.
		/// </summary>
		/// <param name="Instrument_Handle"></param>
		public PM100D_Drv(IntPtr Instrument_Handle)
		{
			// HandleRef ties the native handle to this wrapper, so the GC cannot finalize the
			// wrapper, and close the session, while a native call made through it is still
			// running. The wrapper takes ownership of the given handle. Disposing it closes that
			// session even though it was opened elsewhere.
			_handle = new HandleRef(this, Instrument_Handle);
			// No status is checked for a handle passed in. Any handle, even IntPtr.Zero, is closed
			// on dispose.
			_disposed = false;
		}

		/// <summary>
		/// Creates a new instrument driver and optionally performs an initial instrument
		/// reset and instrument verification.
		/// </summary>
		/// <param name="Resource_Name">The instrument to be initialized. (Use [USB0::25475::PID_code::SERNUM::INSTR] for plugged in instrument.
		/// ("PID_code" for PM100D = "0x100B", "0x100C", "0x100e", "0x100f". Use PM100x Optical Power Meters utility for instrument's SERNUM).
		/// Example : [USB::25475::0x100B::P0002877::INSTR])</param>
		/// <param name="ID_Query">True to perform an instrument ID query</param>
		/// <param name="Reset_Device">True to reset the instrument</param>
		public PM100D_Drv(String Resource_Name, bool ID_Query, bool Reset_Device)
		{
			IntPtr instrumentHandle;
			// Convert.ToUInt16 maps true to 1 and false to 0, the flag values the driver takes.
			// Resource_Name is marshalled as an ANSI string, the default when DllImport sets no
			// CharSet.
			int status = PInvoke.init(Resource_Name, Convert.ToUInt16(ID_Query), Convert.ToUInt16(Reset_Device), out instrumentHandle);
			_handle = new HandleRef(this, instrumentHandle);
			// The handle is wrapped before the status test so that the error lookup gets whatever
			// handle init wrote out. A negative status throws here, which leaves _disposed true,
			// so nothing will later try to close this handle.
			PInvoke.TestForError(_handle, status);
			// Reached only after init has succeeded. From here on, Dispose or the finalizer will
			// close the session.
			_disposed = false;
		}
		# endregion

		# region implements IDisposable
		/// <summary>
		/// Returns the instrument session handle.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				// Exposes the raw session. The value is still owned by this wrapper and becomes
				// invalid once it is disposed.
				return _handle.Handle;
			}
		}
		# endregion

		/// <summary>
		/// Sets the date and time.
		/// </summary>
		/// <param name="Year">Set the year.</param>
		/// <param name="Month">Set the month.</param>
		/// <param name="Day">Set the day.</param>
		/// <param name="Hour">Set the hour.</param>
		/// <param name="Minute">Set the minute.</param>
		/// <param name="Second">Set the second.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setTime(Int16 Year, Int16 Month, Int16 Day, Int16 Hour, Int16 Minute, Int16 Second)
		{
			// Each field is a 16-bit integer, so a full four-digit year fits. The driver validates
			// the values.
			int result = PInvoke.setTime(_handle, Year, Month,
                                         Day, Hour, Minute,
                                         Second);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the date and time.
		/// </summary>
		/// <param name="Year">The actual year.</param>
		/// <param name="Month">The actual month.</param>
		/// <param name="Day">The actual day.</param>
		/// <param name="Hour">The actual hour.</param>
		/// <param name="Minute">The actual minute.</param>
		/// <param name="Second">The actual second.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getTime(out Int16 Year, out Int16 Month, out Int16 Day, out Int16 Hour, out Int16 Minute, out Int16 Second)
		{
			// The six fields are written by the driver only. On a negative status this call throws
			// before the caller can use them.
			int result = PInvoke.getTime(_handle, out Year,
                                         out Month, out Day,
                                         out Hour, out Minute,
                                         out Second);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the line frequency.
		/// </summary>
		/// <param name="Line_Frequency">Sets the line Frequency, adjusts the measurement system to the main power line
		/// frequency (use 50, 60, or 0).</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setLineFrequency(double Line_Frequency)
		{
			// The value is sent as a double, but getLineFrequency reads it back as a 16-bit
			// integer.
			int result = PInvoke.setLineFrequency(_handle, Line_Frequency);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads actual line frequency.
		/// </summary>
		/// <param name="Line_Frequency">The actual line Frequency.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getLineFrequency(out Int16 Line_Frequency)
		{
			int result = PInvoke.getLineFrequency(_handle, out Line_Frequency);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Writes into instrument's service device register.
		/// </summary>
		/// <param name="Register_ID">Use -1 for filter, -2 for averaging, -3 for line frequency, -4 for filter, -5 for average accelerator, -6 for DEBUG_INFO (Device id and average magnitude (for wavelength and offsets)) and other values for instrument's devices;
        /// logorithmics will be processed on these settings.</param>
		/// <param name="Value">One 16-bit register is written by this command.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int writeRegister(Int16 Register_ID, Int16 Value)
		{
			// The negative register IDs select the special settings listed above. Other IDs
			// address instrument devices directly. Each call writes one 16-bit word.
			int result = PInvoke.writeRegister(_handle, Register_ID, Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads from instrument's service register.
		/// </summary>
		/// <param name="Register_ID">Use -1 for filter, -2 for averaging, -3 for line frequency, -4 for filter, -5 for average accelerator and other values for instrument's devices; logorithmics will be processed on these settings.</param>
		/// <param name="Value">One 16-bit register is read by this command.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int readRegister(Int16 Register_ID, out Int16 Value)
		{
			int result = PInvoke.readRegister(_handle, Register_ID, out Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the display brightness.
		/// </summary>
		/// <param name="Brightness">Sets display brightness. If a RES_ERROR is returned, instrument is not supporting this feature.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setDispBrightness(double Brightness)
		{
			int result = PInvoke.setDispBrightness(_handle, Brightness);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads actual display brightness setting.
		/// </summary>
		/// <param name="Brightness">Reads actual display brightness setting. If a RES_ERROR is returned, instrument is not supporting this feature.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getDispBrightness(out double Brightness)
		{
			int result = PInvoke.getDispBrightness(_handle, out Brightness);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the display contrast.
		/// </summary>
		/// <param name="Contrast">Sets display contrast. If a RES_ERROR is returned, instrument is not supporting this feature.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setDispContrast(double Contrast)
		{
			int result = PInvoke.setDispContrast(_handle, Contrast);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads actual display contrast setting.
		/// </summary>
		/// <param name="Contrast">Reads actual display contrast setting. If a RES_ERROR is returned, instrument is not supporting this feature.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getDispContrast(out double Contrast)
		{
			int result = PInvoke.getDispContrast(_handle, out Contrast);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Returns the sensor calibration message.
		/// </summary>
		/// <param name="Message">Sensor calibration message</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getCalibrationMsg(StringBuilder Message)
		{
			// Message is filled in place by the driver, so the caller sets its capacity before the
			// call.
			int result = PInvoke.getCalibrationMsg(_handle, Message);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the instrument's average count. The instrument supports filter count from 1 to 1000.
		/// </summary>
		/// <param name="Average_Count">The variable Average_Count can be between 1 and 1000.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setAvgCnt(Int16 Average_Count)
		{
			// The count is 16-bit, and the documented range 1 to 1000 fits in it. Out-of-range
			// values are left to the driver to reject with a negative status.
			int result = PInvoke.setAvgCnt(_handle, Average_Count);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the instrument's average count.
		/// </summary>
		/// <param name="Average_Count">The variable Average_Count can be between 1 and 1000</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getAvgCnt(out Int16 Average_Count)
		{
			int result = PInvoke.getAvgCnt(_handle, out Average_Count);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the attenuation in dB.
		/// </summary>
		/// <param name="Attenuation">The variable Attenuation can be between -100dB and 999.999999dB</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setAttenuation(double Attenuation)
		{
			int result = PInvoke.setAttenuation(_handle, Attenuation);
			PInvoke.TestForError(_handle, result);
			return result;
		}

		/// <summary>
		/// Reads the attenuation in dB.
		/// </summary>
		/// <param name="Attribute">Specify from where to read the value</param>
		/// <param name="Attenuation">The variable Attenuation can be between -100dB and 999.999999dB.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getAttenuation(Int16 Attribute, out double Attenuation)
		{
			int result = PInvoke.getAttenuation(_handle, Attribute, out Attenuation);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Starts dark offset compensationa. Now open shutter or remove any power from sensor.
		/// </summary>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int startDarkAdjust()
		{
			// This wrapper does not wait for compensation to finish. Poll getDarkAdjustState until
			// it reports 0 before taking readings, or call cancelDarkAdjust to stop early.
			int result = PInvoke.startDarkAdjust(_handle);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Stops the dark offset compensation.
		/// </summary>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int cancelDarkAdjust()
		{
			int result = PInvoke.cancelDarkAdjust(_handle);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Returns the actual adjustment state.
		/// </summary>
		/// <param name="State">State has following values: 0 = compensation not running, 1 = compensation running</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getDarkAdjustState(out Int16 State)
		{
			// After startDarkAdjust, 1 means compensation is still running. getDarkOffset is
			// meaningful once this reads 0.
			int result = PInvoke.getDarkAdjustState(_handle, out State);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the stored dark offset.
		/// </summary>
		/// <param name="Dark_Offset">A value between -3V and 3V.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getDarkOffset(out double Dark_Offset)
		{
			int result = PInvoke.getDarkOffset(_handle, out Dark_Offset);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the beam diameter in [m].
		/// </summary>
		/// <param name="Beam_Diameter">The variable Beam_Diameter can be between 100μm and 10000μm.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setBeamDia(double Beam_Diameter)
		{
			// The value is in metres. For example, 100 μm is 1E-4 and 10000 μm is 1E-2.
			int result = PInvoke.setBeamDia(_handle, Beam_Diameter);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the beam diameter in [m].
		/// </summary>
		/// <param name="Attribute">Selects the value to be read (0 = actual value, 1 = minimum
        /// value that can be set, 2 = maximum value that can be set, 3 = default value).</param>
		/// <param name="Beam_Diameter">The variable Beam_Diameter can be between 100μm and 10000μm.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getBeamDia(Int16 Attribute, out double Beam_Diameter)
		{
			int result = PInvoke.getBeamDia(_handle, Attribute, out Beam_Diameter);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the wavelength value in [m].
		/// </summary>
		/// <param name="Wavelength">Accepted values: 1.18E-010 to 1.5E-005 m</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setWavelength(double Wavelength)
		{
			// The value is in metres. For example, 633 nm is passed as 6.33E-7.
			int result = PInvoke.setWavelength(_handle, Wavelength);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the wavelength value in [m].
		/// </summary>
		/// <param name="Attribute">Selects the value to be read (0 = actual value, 1 = minimum
        /// value that can be set, 2 = maximum value that can be set, 3 = default value).</param>
		/// <param name="Wavelength">Wavelength value (in m)</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getWavelength(Int16 Attribute, out double Wavelength)
		{
			// Attribute selects the current value or a settable limit. All results are in metres.
			int result = PInvoke.getWavelength(_handle, Attribute, out Wavelength);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the photodiode responsivity of the sensor in [A/W]. Optional response can be used for
        /// online calibration of the sensor.
		/// </summary>
		/// <param name="Response">Responsivity [A/W]. Max range is 0-2 A/W.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPhotodiodeResponsivity(double Response)
		{
			int result = PInvoke.setPhotodiodeResponsivity(_handle, Response);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the photodiode responsivity of the sensor in [A/W].
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is read: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Responsivity">The variable Responsivity can be between 0.0001 and 2 A/W.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPhotodiodeResponsivity(Int16 Attribute, out double Responsivity)
		{
			int result = PInvoke.getPhotodiodeResponsivity(_handle, Attribute, out Responsivity);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the thermopile detector responsivity of the attached sensor in [V/W]. Optional response
        /// can be used for online calibration of the sensor.
		/// </summary>
		/// <param name="Response">Responsivity [V/W]. Max range is 0-1000 V/W.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setThermopileResponsivity(double Response)
		{
			int result = PInvoke.setThermopileResponsivity(_handle, Response);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the thermopile responsivity of the sensor in [V/W].
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is read: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Responsivity">The variable Responsivity can be between 0.01 and 1000 V/W.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getThermopileResponsivity(Int16 Attribute, out double Responsivity)
		{
			int result = PInvoke.getThermopileResponsivity(_handle, Attribute, out Responsivity);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the pyrosensor detector responsivity of the attached sensor in [V/J]. Optional response
        /// can be used for online calibration of the sensor.
		/// </summary>
		/// <param name="Response">Responsivity [V/J]. Min range is 0.1-1000 V/J.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPyrosensorResponsivity(double Response)
		{
			int result = PInvoke.setPyrosensorResponsivity(_handle, Response);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the pyrosensor responsivity of the sensor in [V/J].
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is set: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Responsivity">The variable Responsivity can be between 0.001 and 1000 V/J.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPyrosensorResponsivity(Int16 Attribute, out double Responsivity)
		{
			int result = PInvoke.getPyrosensorResponsivity(_handle, Attribute, out Responsivity);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the expected energy value for adapting internal amplifier. You can always set a higher
        /// value to enhance resolution.
		/// </summary>
		/// <param name="Energy_to_Measure">Energy value in J</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setEnergyRange(double Energy_to_Measure)
		{
			int result = PInvoke.setEnergyRange(_handle, Energy_to_Measure);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the expected energy value which tells instrument to adapt internal amplifier to certain energy values (in J).
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is set: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Energy_Value">Energy value</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getEnergyRange(Int16 Attribute, out double Energy_Value)
		{
			int result = PInvoke.getEnergyRange(_handle, Attribute, out Energy_Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the energy reference value used in the relative mode (only used when energy reference value is enabled).
		/// </summary>
		/// <param name="Energy_Reference_Value">The variable Energy_Reference_Value can be between -50 % and +50 %.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setEnergyRef(double Energy_Reference_Value)
		{
			// This is used only while the energy reference state is enabled.
			int result = PInvoke.setEnergyRef(_handle, Energy_Reference_Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the actual Energy Reference value.
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is set: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Energy_Reference_Value">Energy reference value</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getEnergyRef(Int16 Attribute, out double Energy_Reference_Value)
		{
			int result = PInvoke.getEnergyRef(_handle, Attribute, out Energy_Reference_Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Enables/disables the energy measurement reference value. Enabling it, instrument shifts
        /// zero to the reference and measures relative measurements.
		/// </summary>
		/// <param name="Energy_Reference_State">Energy reference state. Set false for disabling and true for enabling energy reference state.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setEnergyRefState(bool Energy_Reference_State)
		{
			// true is sent as 1 and false as 0.
			int result = PInvoke.setEnergyRefState(_handle, Convert.ToUInt16(Energy_Reference_State));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the actual relative state.
		/// </summary>
		/// <param name="Energy_Reference_State">Energy reference state. False means the energy measurement reference value isn't enabled.
        /// True means the energy measurement reference value is enabled.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getEnergyRefState(out bool Energy_Reference_State)
		{
			UInt16 _Energy_Reference_State;
			int result = PInvoke.getEnergyRefState(_handle, out _Energy_Reference_State);
			// The conversion happens before the status check, so the out value is assigned even
			// when the call then throws. Any nonzero word from the driver reads as true, for
			// example 1 gives true and 0 gives false.
			Energy_Reference_State = Convert.ToBoolean(_Energy_Reference_State);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the high and low frequency limits of the instrument.
		/// </summary>
		/// <param name="Lower_Frequency">Smallest Frequency the instrument can measure.</param>
		/// <param name="Upper_Frequency">Largest Frequency the instrument can measure.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getFreqRange(out double Lower_Frequency, out double Upper_Frequency)
		{
			int result = PInvoke.getFreqRange(_handle, out Lower_Frequency, out Upper_Frequency);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Enables or disables the power automatic measurement range. False disable, true enable. If power autorange is enabled, instrument always use optimum range.
		/// </summary>
		/// <param name="Power_Autorange_Mode">False disable, true enable power autorange.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPowerAutoRange(bool Power_Autorange_Mode)
		{
			// true is sent as 1 and false as 0. While autorange is on, a range set with
			// setPowerRange is overridden.
			int result = PInvoke.setPowerAutoRange(_handle, Convert.ToUInt16(Power_Autorange_Mode));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the power autorange state.
		/// </summary>
		/// <param name="Power_Autorange_Mode">False disable, true enable power autorange.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPowerAutorange(out bool Power_Autorange_Mode)
		{
			UInt16 _Power_Autorange_Mode;
			int result = PInvoke.getPowerAutorange(_handle, out _Power_Autorange_Mode);
			// Same order as the other state readers: the driver word is converted to bool before
			// the error test. Any nonzero value reads as true.
			Power_Autorange_Mode = Convert.ToBoolean(_Power_Autorange_Mode);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Manually defines power range to measure. If power autorange is enabled the set range will be
        /// ignored and overridden.
		/// </summary>
		/// <param name="Power_to_Measure">Power range to measure</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPowerRange(double Power_to_Measure)
		{
			// With power autorange enabled, this range is overridden, so turn autorange off first
			// for it to hold.
			int result = PInvoke.setPowerRange(_handle, Power_to_Measure);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the selected power range.
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is set: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Power_Value">The variable Power_Value can be between 0 and 10000 mW.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPowerRange(Int16 Attribute, out double Power_Value)
		{
			int result = PInvoke.getPowerRange(_handle, Attribute, out Power_Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the power reference value to measure with relative mode.
		/// </summary>
		/// <param name="Power_Reference_Value">The variable Power_Reference_Value can be between -150 % and +150 %.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPowerRef(double Power_Reference_Value)
		{
			// This is used only while the power reference state is enabled.
			int result = PInvoke.setPowerRef(_handle, Power_Reference_Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Gets the power reference value used for relative power measurements (can be Watts or dBm).
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is set: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Power_Reference_Value">The variable Power_Reference_Value can be between -150 % and +150 %.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPowerRef(Int16 Attribute, out double Power_Reference_Value)
		{
			int result = PInvoke.getPowerRef(_handle, Attribute, out Power_Reference_Value);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Enables or disables the power measurement reference value. If disabled, instrument measures
        /// absolute and if enabled measures the entered reference value.
		/// </summary>
		/// <param name="Power_Reference_State">False for disabling and true for enabling the relative power state.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPowerRefState(bool Power_Reference_State)
		{
			// true is sent as 1 and false as 0. The reference used is the one set with
			// setPowerRef.
			int result = PInvoke.setPowerRefState(_handle, Convert.ToUInt16(Power_Reference_State));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the actual power relative state.
		/// </summary>
		/// <param name="Power_Reference_State">False means relative power state is disabled, true means it's enabled.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPowerRefState(out bool Power_Reference_State)
		{
			UInt16 _Power_Reference_State;
			int result = PInvoke.getPowerRefState(_handle, out _Power_Reference_State);
			// A nonzero driver word reads as true, meaning relative power mode is on.
			Power_Reference_State = Convert.ToBoolean(_Power_Reference_State);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the power measurement view. dBm mode enables use of power reference to compare to dBm
        /// measurements.
		/// </summary>
		/// <param name="Power_Unit">Use [0] for Watts and [1] for dBm.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPowerUnit(Int16 Power_Unit)
		{
			// In dBm mode, readings are 10·log10(P / 1 mW). For example, 1 mW reads 0 dBm and 10
			// mW reads 10 dBm.
			int result = PInvoke.setPowerUnit(_handle, Power_Unit);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the power measurement view mode. dBm mode enables use of power reference to compare to dBm measurements.
		/// </summary>
		/// <param name="Power_Unit">Use 0 for Watts and 1 for dBm.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPowerUnit(out Int16 Power_Unit)
		{
			int result = PInvoke.getPowerUnit(_handle, out Power_Unit);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the trigger threshold for peak detector. When measured power is above set threshold also
        /// peak detector circular is lit on feel front.
		/// </summary>
		/// <param name="Peak_Detector_Threshold">Threshold in mW</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setPeakThreshold(double Peak_Detector_Threshold)
		{
			int result = PInvoke.setPeakThreshold(_handle, Peak_Detector_Threshold);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the trigger threshold for peak detector. When measured power is above set threshold also peak detector circular is lit on feel front.
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is read: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Peak_Detector_Threshold">The variable Peak_Detector_Threshold can be between 0 and 1200 mW.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getPeakThreshold(Int16 Attribute, out double Peak_Detector_Threshold)
		{
			int result = PInvoke.getPeakThreshold(_handle, Attribute, out Peak_Detector_Threshold);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Enables the use of photodiode low pass filter.
		/// </summary>
		/// <param name="Photodiode_Input_Filter_State">False means input filter state is disabled,
        /// true means it's enabled.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setInputFilterState(bool Photodiode_Input_Filter_State)
		{
			// true is sent as 1 and false as 0.
			int result = PInvoke.setInputFilterState(_handle, Convert.ToUInt16(Photodiode_Input_Filter_State));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the photodiode filter cutoff state.
		/// </summary>
		/// <param name="Photodiode_Input_Filter_State">False means input filter state is disabled,
        /// true means it's enabled.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getInputFilterState(out bool Photodiode_Input_Filter_State)
		{
			UInt16 _Photodiode_Input_Filter_State;
			int result = PInvoke.getInputFilterState(_handle, out _Photodiode_Input_Filter_State);
			// A nonzero driver word reads as true, meaning the photodiode filter is enabled.
			Photodiode_Input_Filter_State = Convert.ToBoolean(_Photodiode_Input_Filter_State);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Enables or disables the thermopile accelerator. This is optional speed up hardware.
		/// </summary>
		/// <param name="Thermopile_Accelerator_State">False means thermopile accelerator state is
        /// disabled, true means it's enabled.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setAccelState(bool Thermopile_Accelerator_State)
		{
			// true is sent as 1 and false as 0.
			int result = PInvoke.setAccelState(_handle, Convert.ToUInt16(Thermopile_Accelerator_State));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the thermopile accelerator state.
		/// </summary>
		/// <param name="Thermopile_Accelerator_State">Returns state of thermopile accelarator.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getAccelState(out bool Thermopile_Accelerator_State)
		{
			UInt16 _Thermopile_Accelerator_State;
			int result = PInvoke.getAccelState(_handle, out _Thermopile_Accelerator_State);
			// A nonzero driver word reads as true, meaning the thermopile accelerator is enabled.
			Thermopile_Accelerator_State = Convert.ToBoolean(_Thermopile_Accelerator_State);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the thermopile accelerator mode allowing measurement speed up to 60Hz.
		/// </summary>
		/// <param name="Thermopile_Accelerator_Mode">Method for changing the accelarator state.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setAccelMode(bool Thermopile_Accelerator_Mode)
		{
			// The bool is sent as 0 or 1, so true selects the mode the reader reports as true.
			int result = PInvoke.setAccelMode(_handle, Convert.ToUInt16(Thermopile_Accelerator_Mode));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the thermopile accelerator mode.
		/// </summary>
		/// <param name="Thermopile_Accelerator_Mode">The variable Thermopile_Accelerator_Mode has following values:
        /// 0: Mode is threshold 1: Mode is time.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getAccelMode(out bool Thermopile_Accelerator_Mode)
		{
			UInt16 _Thermopile_Accelerator_Mode;
			int result = PInvoke.getAccelMode(_handle, out _Thermopile_Accelerator_Mode);
			// The driver mode is reported as 0 or 1 and is exposed as bool. By the documented
			// mapping, false is threshold mode and true is time mode.
			Thermopile_Accelerator_Mode = Convert.ToBoolean(_Thermopile_Accelerator_Mode);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the thermopile accelerator tau. This parameter is only possible to use with time mode.
		/// </summary>
		/// <param name="Thermopile_Accelerator_Tau">The variable Thermopile_Accelerator_Tau can have values 70ms, 100ms, 200ms.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setAccelTau(double Thermopile_Accelerator_Tau)
		{
			int result = PInvoke.setAccelTau(_handle, Thermopile_Accelerator_Tau);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the thermopile accelerator tau.
		/// </summary>
		/// <param name="Attribute">Determines what part of the responsivity is set: ([0]: Actual, [1]: min, [2]: max, [3]: default)</param>
		/// <param name="Thermopile_Accelerator_Tau">The variable Thermopile_Accelerator_Tau can have values 70ms, 100ms, 200ms.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getAccelTau(Int16 Attribute, out double Thermopile_Accelerator_Tau)
		{
			int result = PInvoke.getAccelTau(_handle, Attribute, out Thermopile_Accelerator_Tau);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Sets the custom input sensor. (PM100D: 0=General purpose filter wheel, 1=General purpose custom sensor, 2=T-Cube filter wheel-, 3=T-Cube Custom sensor). (Only in PM100D)
		/// </summary>
		/// <param name="Custom_Sensor_Type">Type of custom sensor.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int setInputAdapterType(Int16 Custom_Sensor_Type)
		{
			// The accepted codes are the four listed above, 0 to 3.
			int result = PInvoke.setInputAdapterType(_handle, Custom_Sensor_Type);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the custom input sensor. (PM100D: 0=General purpose filter wheell, 1=General purpose custom sensor, 2=T-Cube filter wheel-, 3=T-Cube Custom sensor). (Only in PM100D)
		/// </summary>
		/// <param name="Custom_Sensor_Type">Current connector information.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getInputAdapterType(out Int16 Custom_Sensor_Type)
		{
			int result = PInvoke.getInputAdapterType(_handle, out Custom_Sensor_Type);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Performs instant power measurement.
		/// </summary>
		/// <param name="Power">Performs instant power measurement and returns a power value.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int measPower(out double Power)
		{
			// The reading is in the unit chosen with setPowerUnit.
			int result = PInvoke.measPower(_handle, out Power);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Performs instant energy measurement.
		/// </summary>
		/// <param name="Energy">Performs instant energy measurement and returns an energy value.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int measEnergy(out double Energy)
		{
			int result = PInvoke.measEnergy(_handle, out Energy);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Performs the instant power density measurement, which calculates the power density value from the measured power and the set beam diameter.
		/// </summary>
		/// <param name="Power_Density">Performs instant power density measurement, which calculates the power density value from the measured power and the set beam diameter, and returns a power density value.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int measPowerDens(out double Power_Density)
		{
			// The density is derived from the measured power and the beam diameter set with
			// setBeamDia, so that diameter must be set first.
			int result = PInvoke.measPowerDens(_handle, out Power_Density);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Performs the instant energy density measurement, which calculates the energy density value from the measured energy and set beam diameter.
		/// </summary>
		/// <param name="Energy_Density">Performs instant energy density measurement, which calculates the energy density value from the measured energy and set beam diameter, and returns an energy density value.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int measEnergyDens(out double Energy_Density)
		{
			// Like measPowerDens, this depends on the beam diameter last set with setBeamDia.
			int result = PInvoke.measEnergyDens(_handle, out Energy_Density);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Performs instant energy measurement and returns an Frequency value (for chopper based measurements).
		/// </summary>
		/// <param name="Frequency">Performs instant energy measurement and returns an Frequency value.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int measFreq(out double Frequency)
		{
			// This reads the frequency from chopper-based measurements and is unrelated to the
			// line frequency setting.
			int result = PInvoke.measFreq(_handle, out Frequency);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Returns the instrument's manufacturer name string (Thorlabs), instrument name string
        /// (PM100D), serial number string (M00231898) and the instrument's firmware revision string
        /// (ex. 1.0.0.0, 1.10.6.0).
		/// </summary>
		/// <param name="Manufacturer_Name">The variable Manufacturer_Name is always "Thorlabs".</param>
		/// <param name="Device_Name">The variable Device_Name is always "PM100D".</param>
		/// <param name="Serial_Number">The variable Serial_Number can have values like "M00231898" etc...</param>
		/// <param name="Firmware_Revision">The variable Firmware_Revision can have value like "1.0.0.0", "1.3.0" etc....</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int identificationQuery(StringBuilder Manufacturer_Name, StringBuilder Device_Name, StringBuilder Serial_Number, StringBuilder Firmware_Revision)
		{
			// All four StringBuilders are filled in place by the driver and need room for their
			// text allocated beforehand. A builder with too little capacity cannot hold the full
			// string.
			int result = PInvoke.identificationQuery(_handle, Manufacturer_Name,
                                                     Device_Name, Serial_Number,
                                                     Firmware_Revision);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Resets the instrument to a known state and sends initialization commands to the 
		/// instrument.
		/// </summary>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int reset()
		{
			// Resets instrument settings, so values set earlier through this wrapper (wavelength,
			// ranges, references) may no longer apply.
			int result = PInvoke.reset(_handle);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// This method performs the instrument self-test routine.
		/// </summary>
		/// <param name="Self_Test_Result">Use 0 for success 1 for failure.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int selfTest(out Int16 Self_Test_Result)
		{
			// The self-test outcome comes back in Self_Test_Result, not as the status. A failed
			// test with status 0 does not throw, so callers must check the out value themselves.
			int result = PInvoke.selfTest(_handle, out Self_Test_Result);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Enables or disables the driver's automatic error query mode (can't be disabled in PM100/200 devices).
		/// </summary>
		/// <param name="Mode">Use True for error query on.
        /// Use False for error query off.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int errorQueryMode(bool Mode)
		{
			// true is sent as 1 and false as 0.
			int result = PInvoke.errorQueryMode(_handle, Convert.ToUInt16(Mode));
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// This method reads the next error code from the and meter's error queue the and returns 
		/// the error number and corresponding error message. It is intended to be used after every 
		/// instrument I/O call. An error is indicated by a non-zero and meter status code. 
		/// </summary>
		/// <param name="Error_Number">Error number</param>
		/// <param name="Error_Message">Error message</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int errorQuery(out Int32 Error_Number, StringBuilder Error_Message)
		{
			// The message is written into the caller's StringBuilder, which must be presized. A
			// negative status from this call is itself raised as an exception.
			int result = PInvoke.errorQuery(_handle, out Error_Number,
                                            Error_Message);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Returns the driver's and instrument's firmware revision numbers in string format.
		/// </summary>
		/// <param name="Instrument_Driver_Revision">Contains "Thorlabs.PM100D.dll" and revision number.</param>
		/// <param name="Firmware_Revision">Contains firmware revision number in "x.x.x.x" format.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int revisionQuery(StringBuilder Instrument_Driver_Revision, StringBuilder Firmware_Revision)
		{
			// Both StringBuilders are filled in place and must have capacity set beforehand.
			int result = PInvoke.revisionQuery(_handle, Instrument_Driver_Revision,
                                               Firmware_Revision);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Writes the command text.
		/// </summary>
		/// <param name="Command">Text representing commands.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int writeRaw(String Command)
		{
			// The command is sent as an ANSI string. The reply, if any, is read with readRaw.
			int result = PInvoke.writeRaw(_handle, Command);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Reads the command buffer.
		/// </summary>
		/// <param name="Buffer">Can be 0 - 999999 and bytes read from buffer returned.</param>
		/// <param name="Size">Buffer read size.</param>
		/// <param name="Return_Count">Byte count read from the buffer.</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int readRaw(StringBuilder Buffer, UInt32 Size, out UInt32 Return_Count)
		{
			// Size tells the driver how many bytes it may write, so it should not exceed Buffer's
			// capacity. Return_Count gives how many bytes were actually read, which can be fewer
			// than Size.
			int result = PInvoke.readRaw(_handle, Buffer, Size, out Return_Count);
			PInvoke.TestForError(_handle, result);
			return result;
		}


		/// <summary>
		/// Returns diagnostic information about attached power sensor, including sensor name and serial number.
		/// </summary>
		/// <param name="Sensor_Name">sensor name</param>
		/// <param name="Sensor_Serial_Number">sensor server number</param>
		/// <param name="Sensor_Calibration_Message">Returns diagnostic information about the last calibration for the attached power sensor.</param>
		/// <param name="Sensor_Type">1 = diode, 2 = thermopile, 3 = pyroelectric, 0 = nothing suitable for the instrument</param>
		/// <param name="Sensor_Subtype">1 = diode disk sensor, 2 = diode 2 cm2 puck, 3 = diode up to 0.5 W, 4 = diode InGaAs (determined by sensor type)</param>
		/// <param name="Sensor_Flags">1 = power sensor 2 = energy sensor, 4 = response settable, 8 = wavelength settable, 16 = TAU settable, 32 = has temperature sensor</param>
		/// <returns>Zero if the function is completed successfully, otherwise an error code is returned.</returns>
		public int getSensorInfo(StringBuilder Sensor_Name, StringBuilder Sensor_Serial_Number, StringBuilder Sensor_Calibration_Message, out Int16 Sensor_Type, out Int16 Sensor_Subtype, out Int16 Sensor_Flags)
		{
			// The three StringBuilders must be given enough capacity before the call, since the
			// driver writes into them in place. Sensor_Flags is a bit set: for example, 9 = 1 + 8
			// means a power sensor with settable wavelength, so test single bits with
			// (Sensor_Flags & 8) != 0.
			int result = PInvoke.getSensorInfo(_handle, Sensor_Name,
                                               Sensor_Serial_Number,
                                               Sensor_Calibration_Message,
                                               out Sensor_Type,
                                               out Sensor_Subtype,
                                               out Sensor_Flags);
			PInvoke.TestForError(_handle, result);
			return result;
		}


        /// <summary>
        /// Releases resources used by the PMxxxx instrument driver.
        /// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Dispose has already closed the session, so the finalizer is suppressed to avoid a
			// second close and to free the object without a finalization pass.
			GC.SuppressFinalize(this);
		}


        /// <summary>
        /// Releases the unmanaged resources used by the PMxxxx instrument driver.
        /// </summary>
        /// <param name="disposing">
        /// Indicate whether to release both managed and unmanaged resources.
        /// <para>True releases both managed and unmanaged resources; False releases only unmanaged resources</para>
        /// </param>
		private void Dispose(bool disposing)
		{
			// Only the first Dispose closes the session; the flag is set below on every path. A
			// second Dispose, or the finalizer running after an explicit Dispose, skips the close.
			// The disposing argument is not read, so both paths do the same work.
			if (!_disposed)
			{
				// release unmanaged resources
                PInvoke.close(_handle);
                // The wrapped handle is swapped for IntPtr.Zero after closing, so Handle reads
                // zero from here on. Wrapper methods called after Dispose pass a zero session to
                // the driver instead of the closed one.
                _handle = new HandleRef(null, IntPtr.Zero);
			}
			// Set outside the if, so the object counts as disposed even if it was never opened.
			_disposed = true;
		}


		// It is considered good programming practice to wrap all your PInvoke calls in a separate class
		// to keep them isolated from other DotNet code. It also makes any unmanaged code used by your 
		// DotNet application very obvious. This is applicable, if all functions are static.
		private class PInvoke
		{
			/// <summary>
			/// Every entry point here uses StdCall and the same native library, which must be
			/// loadable at the first call. A missing library or entry point throws
			/// DllNotFoundException or EntryPointNotFoundException on first use, not at
			/// construction. Strings and StringBuilders are marshalled as ANSI because no CharSet
			/// is set.
			/// </summary>
			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_init",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int init(String Resource_Name, UInt16 ID_Query, UInt16 Reset_Device, out IntPtr Instrument_Handle);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setTime",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setTime(HandleRef Instrument_Handle, Int16 Year, Int16 Month, Int16 Day, Int16 Hour, Int16 Minute, Int16 Second);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getTime",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getTime(HandleRef Instrument_Handle, out Int16 Year, out Int16 Month, out Int16 Day, out Int16 Hour, out Int16 Minute, out Int16 Second);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setLineFrequency",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setLineFrequency(HandleRef Instrument_Handle, Double Line_Frequency);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getLineFrequency",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getLineFrequency(HandleRef Instrument_Handle, out Int16 Line_Frequency);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_writeRegister",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int writeRegister(HandleRef Instrument_Handle, Int16 Register_ID, Int16 Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_readRegister",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int readRegister(HandleRef Instrument_Handle, Int16 Register_ID, out Int16 Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setDispBrightness",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setDispBrightness(HandleRef Instrument_Handle, Double Brightness);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getDispBrightness",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getDispBrightness(HandleRef Instrument_Handle, out Double Brightness);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setDispContrast",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setDispContrast(HandleRef Instrument_Handle, Double Contrast);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getDispContrast",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getDispContrast(HandleRef Instrument_Handle, out Double Contrast);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getCalibrationMsg",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getCalibrationMsg(HandleRef Instrument_Handle, StringBuilder Message);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setAvgCnt",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setAvgCnt(HandleRef Instrument_Handle, Int16 Average_Count);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getAvgCnt",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getAvgCnt(HandleRef Instrument_Handle, out Int16 Average_Count);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setAttenuation",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setAttenuation(HandleRef Instrument_Handle, Double Attenuation);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getAttenuation",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getAttenuation(HandleRef Instrument_Handle, Int16 Attribute, out Double Attenuation);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_startDarkAdjust",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int startDarkAdjust(HandleRef Instrument_Handle);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_cancelDarkAdjust",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int cancelDarkAdjust(HandleRef Instrument_Handle);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getDarkAdjustState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getDarkAdjustState(HandleRef Instrument_Handle, out Int16 State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getDarkOffset",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getDarkOffset(HandleRef Instrument_Handle, out Double Dark_Offset);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setBeamDia",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setBeamDia(HandleRef Instrument_Handle, Double Beam_Diameter);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getBeamDia",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getBeamDia(HandleRef Instrument_Handle, Int16 Attribute, out Double Beam_Diameter);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setWavelength",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setWavelength(HandleRef Instrument_Handle, Double Wavelength);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getWavelength",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getWavelength(HandleRef Instrument_Handle, Int16 Attribute, out Double Wavelength);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPhotodiodeResponsivity",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPhotodiodeResponsivity(HandleRef Instrument_Handle, Double Response);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPhotodiodeResponsivity",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPhotodiodeResponsivity(HandleRef Instrument_Handle, Int16 Attribute, out Double Responsivity);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setThermopileResponsivity",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setThermopileResponsivity(HandleRef Instrument_Handle, Double Response);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getThermopileResponsivity",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getThermopileResponsivity(HandleRef Instrument_Handle, Int16 Attribute, out Double Responsivity);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPyrosensorResponsivity",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPyrosensorResponsivity(HandleRef Instrument_Handle, Double Response);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPyrosensorResponsivity",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPyrosensorResponsivity(HandleRef Instrument_Handle, Int16 Attribute, out Double Responsivity);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setEnergyRange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setEnergyRange(HandleRef Instrument_Handle, Double Energy_to_Measure);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getEnergyRange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getEnergyRange(HandleRef Instrument_Handle, Int16 Attribute, out Double Energy_Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setEnergyRef",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setEnergyRef(HandleRef Instrument_Handle, Double Energy_Reference_Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getEnergyRef",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getEnergyRef(HandleRef Instrument_Handle, Int16 Attribute, out Double Energy_Reference_Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setEnergyRefState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setEnergyRefState(HandleRef Instrument_Handle, UInt16 Energy_Reference_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getEnergyRefState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getEnergyRefState(HandleRef Instrument_Handle, out UInt16 Energy_Reference_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getFreqRange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getFreqRange(HandleRef Instrument_Handle, out Double Lower_Frequency, out Double Upper_Frequency);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPowerAutoRange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPowerAutoRange(HandleRef Instrument_Handle, UInt16 Power_Autorange_Mode);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPowerAutorange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPowerAutorange(HandleRef Instrument_Handle, out UInt16 Power_Autorange_Mode);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPowerRange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPowerRange(HandleRef Instrument_Handle, Double Power_to_Measure);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPowerRange",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPowerRange(HandleRef Instrument_Handle, Int16 Attribute, out Double Power_Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPowerRef",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPowerRef(HandleRef Instrument_Handle, Double Power_Reference_Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPowerRef",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPowerRef(HandleRef Instrument_Handle, Int16 Attribute, out Double Power_Reference_Value);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPowerRefState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPowerRefState(HandleRef Instrument_Handle, UInt16 Power_Reference_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPowerRefState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPowerRefState(HandleRef Instrument_Handle, out UInt16 Power_Reference_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPowerUnit",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPowerUnit(HandleRef Instrument_Handle, Int16 Power_Unit);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPowerUnit",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPowerUnit(HandleRef Instrument_Handle, out Int16 Power_Unit);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setPeakThreshold",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setPeakThreshold(HandleRef Instrument_Handle, Double Peak_Detector_Threshold);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getPeakThreshold",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getPeakThreshold(HandleRef Instrument_Handle, Int16 Attribute, out Double Peak_Detector_Threshold);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setInputFilterState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setInputFilterState(HandleRef Instrument_Handle, UInt16 Photodiode_Input_Filter_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getInputFilterState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getInputFilterState(HandleRef Instrument_Handle, out UInt16 Photodiode_Input_Filter_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setAccelState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setAccelState(HandleRef Instrument_Handle, UInt16 Thermopile_Accelerator_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getAccelState",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getAccelState(HandleRef Instrument_Handle, out UInt16 Thermopile_Accelerator_State);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setAccelMode",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setAccelMode(HandleRef Instrument_Handle, UInt16 Thermopile_Accelerator_Mode);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getAccelMode",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getAccelMode(HandleRef Instrument_Handle, out UInt16 Thermopile_Accelerator_Mode);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setAccelTau",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setAccelTau(HandleRef Instrument_Handle, Double Thermopile_Accelerator_Tau);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getAccelTau",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getAccelTau(HandleRef Instrument_Handle, Int16 Attribute, out Double Thermopile_Accelerator_Tau);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_setInputAdapterType",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int setInputAdapterType(HandleRef Instrument_Handle, Int16 Custom_Sensor_Type);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getInputAdapterType",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getInputAdapterType(HandleRef Instrument_Handle, out Int16 Custom_Sensor_Type);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_measPower",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int measPower(HandleRef Instrument_Handle, out Double Power);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_measEnergy",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int measEnergy(HandleRef Instrument_Handle, out Double Energy);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_measPowerDens",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int measPowerDens(HandleRef Instrument_Handle, out Double Power_Density);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_measEnergyDens",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int measEnergyDens(HandleRef Instrument_Handle, out Double Energy_Density);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_measFreq",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int measFreq(HandleRef Instrument_Handle, out Double Frequency);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_identificationQuery",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int identificationQuery(HandleRef Instrument_Handle, StringBuilder Manufacturer_Name, StringBuilder Device_Name, StringBuilder Serial_Number, StringBuilder Firmware_Revision);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_reset",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int reset(HandleRef Instrument_Handle);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_selfTest",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int selfTest(HandleRef Instrument_Handle, out Int16 Self_Test_Result);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_errorQueryMode",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int errorQueryMode(HandleRef Instrument_Handle, UInt16 Mode);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_errorQuery",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int errorQuery(HandleRef Instrument_Handle, out Int32 Error_Number, StringBuilder Error_Message);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_revisionQuery",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int revisionQuery(HandleRef Instrument_Handle, StringBuilder Instrument_Driver_Revision, StringBuilder Firmware_Revision);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_writeRaw",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int writeRaw(HandleRef Instrument_Handle, String Command);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_readRaw",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int readRaw(HandleRef Instrument_Handle, StringBuilder Buffer, UInt32 Size, out UInt32 Return_Count);

			[DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_getSensorInfo",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int getSensorInfo(HandleRef Instrument_Handle, StringBuilder Sensor_Name, StringBuilder Sensor_Serial_Number, StringBuilder Sensor_Calibration_Message, out Int16 Sensor_Type, out Int16 Sensor_Subtype, out Int16 Sensor_Flags);

            /// <summary>
            /// The close status is never passed to TestForError, so Dispose and the finalizer do
            /// not throw when a close fails.
            /// </summary>
            [DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_close",
                 CallingConvention = CallingConvention.StdCall)]
            public static extern int close(HandleRef Instrument_Handle);

            /// <summary>
            /// Used only by ThrowError. It takes the same handle as the failed call so the driver
            /// can resolve codes for that session.
            /// </summary>
            [DllImport("PM100D_Drv_32.dll", EntryPoint = "PM100D_errorMessage",
				 CallingConvention = CallingConvention.StdCall)]
			public static extern int errorMessage(HandleRef Instrument_Handle, int Status_Code, StringBuilder Description);

			// the TestForError method calls the instrument driver's error handling method
			public static int TestForError(HandleRef handle, int status)
			{
				// Only negative driver status codes are errors. Zero and positive codes pass
				// through as the return value, so every public method returns either 0 or a
				// positive status and never a negative one. For example, status -1 throws, while 0
				// and 5 are returned to the caller.
				if (status < 0)
					ThrowError(handle, status);
				return status;
			}

			// the ThrowError method called by TestForError looks the driver error up in the
			// instrument driver error message table
			public static int ThrowError(HandleRef handle, int code)
			{
				// 256 characters is the buffer the driver's errorMessage fills. The marshaller
				// passes the StringBuilder's capacity as the writable space.
				StringBuilder message = new StringBuilder(256);
				// The status of the lookup itself is not tested. If it fails, the exception below
				// may carry an empty message, but it always carries the original code.
				errorMessage(handle, code, message);

				// ExternalException keeps the driver status in ErrorCode, so callers can branch on
				// the number rather than parse the message. This method never returns normally;
				// the int return type only lets it be used in an expression.
				throw new ExternalException(message.ToString(), code);
			}
		}
	}
}
