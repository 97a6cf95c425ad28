/*
 * Covers opening and closing sessions: parsing of the resource name, the identity check made when
 * the second constructor argument is true, driver errors surfacing as ExternalException with the
 * driver's text, and a wrapper built on an existing handle.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace Thorlabs.PM100D.Tests
{
	/// <summary>
	/// Jobs 1 and 2: sessions, and driver errors reported as exceptions.
	/// </summary>
	public class SessionTests
	{
		[Fact]
		public void OpenGivesHandleAndDisposeClearsIt()
		{
			PM100D_Drv meter = new PM100D_Drv(Driver.Resource, true, true);
			Assert.NotEqual(IntPtr.Zero, meter.Handle);
			meter.Dispose();
			Assert.Equal(IntPtr.Zero, meter.Handle);
			// A second Dispose on an already cleared handle must not throw.
			meter.Dispose();
		}

		[Fact]
		public void CallAfterDisposeThrowsInvalidSessionWithDriverText()
		{
			PM100D_Drv meter = Driver.Open();
			meter.Dispose();
			ExternalException e = Driver.Fails(Driver.InvalidSession, () => meter.reset());
			Assert.Contains("Invalid session", e.Message);
		}

		/// <summary>
		/// Each name breaks one part of the form USB0::vendor::product::serial::INSTR: a missing
		/// last field, an extra field, a non-USB interface, a wrong last field, or an empty
		/// product.
		/// </summary>
		[Theory]
		[InlineData("USB0::25475::0x100B::P0002877")]
		[InlineData("USB0::25475::0x100B::P0002877::INSTR::X")]
		[InlineData("GPIB0::25475::0x100B::P0002877::INSTR")]
		[InlineData("USB0::25475::0x100B::P0002877::SOCKET")]
		[InlineData("USB0::25475::::P0002877::INSTR")]
		public void WrongResourceNameThrowsResourceNotFound(string resourceName)
		{
			ExternalException e = Driver.Fails(Driver.ResourceNotFound, () => new PM100D_Drv(resourceName, false, false));
			Assert.Contains("Resource not found", e.Message);
		}

		[Fact]
		public void IdQueryRefusesUnlistedProductOnly()
		{
			const string unlisted = "USB0::25475::0x1234::P0002877::INSTR";
			// With the identity check on, the unlisted product code is refused with NotSupported.
			// With the check off, the same name opens, and the product code 0x100f is accepted
			// even with the check on.
			Driver.Fails(Driver.NotSupported, () => new PM100D_Drv(unlisted, true, false));
			using (PM100D_Drv meter = new PM100D_Drv(unlisted, false, false))
				Assert.NotEqual(IntPtr.Zero, meter.Handle);
			using (PM100D_Drv meter = new PM100D_Drv("USB0::25475::0x100f::P0002877::INSTR", true, false))
				Assert.NotEqual(IntPtr.Zero, meter.Handle);
		}

		[Fact]
		public void WrapperOnOpenHandleSharesAndClosesTheSession()
		{
			using (PM100D_Drv owner = Driver.Open())
			{
				// The wrapper gets the owner's handle. Resetting through it therefore returns the
				// owner's average count from 10 to 1, and disposing it closes the session that the
				// owner still holds.
				PM100D_Drv shared = new PM100D_Drv(owner.Handle);
				owner.setAvgCnt(10);
				Assert.Equal(0, shared.reset());
				Int16 count;
				owner.getAvgCnt(out count);
				Assert.Equal(1, count);
				shared.Dispose();
				Driver.Fails(Driver.InvalidSession, () => owner.reset());
			}
		}
	}
}
