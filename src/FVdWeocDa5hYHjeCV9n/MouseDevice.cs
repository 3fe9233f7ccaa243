/*
 * Wraps a DirectInput mouse device as a single shared instance and reports its state as a Vec3i.
 * Initialize creates the instance, and InitInternal either creates its own IDirectInput8 object or
 * borrows the one passed in. InitInternal then gets the device, configures it on the given window
 * and makes a final device call before Initialize succeeds. GetPosition reads the device state on
 * each call and reports zero whenever that read fails. Shutdown releases the device, releases
 * DirectInput only if this class created it, and clears the instance. HResult.Failed supplies the
 * failure test used throughout.
 */
namespace FVdWeocDa5hYHjeCV9n
{
	using System;
	using Engine;
	using Engine.MathEx;
	using NativeHelpers;

	internal unsafe class MouseDevice
	{
		/// <summary>
		/// This is non-null only between a successful Initialize and Shutdown.
		/// </summary>
		static MouseDevice instance;

		DirectInputApi.IDirectInput8* directInput;
		/// <summary>
		/// This is true only when InitInternal created DirectInput itself, so a caller-supplied
		/// object is never released here.
		/// </summary>
		bool ownsDirectInput;
		g.DeviceApi* mouseDevice;

		public static bool Initialize( IntPtr windowHandle, DirectInputApi.IDirectInput8* existingDirectInput )
		{
			// A second Initialize without Shutdown logs a fatal message and returns false, leaving
			// the existing instance untouched.
			if( instance != null )
			{
				Log.Fatal( Base64Strings.ad("UwB5AHMAdABlAG0ATQBvAHUAcwBlAEQAZQB2AGkAYwBlAC4ASQBuAGkAdAA6ACAAaQBuAHMAdABhAG4AYwBlACAAIQA9ACAAbgB1AGwAbAAuAA==") );
				return false;
			}

			instance = new MouseDevice();
			// On failure, Shutdown releases whatever InitInternal already obtained and clears
			// instance, so Instance stays null after a failed Initialize.
			if( !instance.InitInternal( windowHandle, existingDirectInput ) )
			{
				Shutdown();
				return false;
			}

			return true;
		}

		public static void Shutdown()
		{
			if( instance != null )
			{
				instance.ShutdownInternal();
				instance = null;
			}
		}

		public static MouseDevice Instance
		{
			get
			{
				return instance;
			}
		}

		bool InitInternal( IntPtr windowHandle, DirectInputApi.IDirectInput8* existingDirectInput )
		{
			int result;

			if( existingDirectInput == null )
			{
				// create own instance of direct input
				void* createdDirectInput;

				{
					f.DeviceGuid interfaceGuid = Aq4ILujJjfYad99lRo.ComInterop.vqLct2nWl1;
					result = Aq4ILujJjfYad99lRo.ComInterop.sooKP4Xxi( ref interfaceGuid, out createdDirectInput );
				}

				if( HResult.Failed( result ) )
				{
					Log.Warning( Base64Strings.ad("UwB5AHMAdABlAG0ATQBvAHUAcwBlAEQAZQB2AGkAYwBlADoAIABEAGkAcgBlAGMAdABJAG4AcAB1AHQAOgAgAEQAaQByAGUAYwB0AEkAbgBwAHUAdAA4AEMAcgBlAGEAdABlACAAZgBhAGkAbABlAGQALgA=") );
					return false;
				}
				directInput = (DirectInputApi.IDirectInput8*)( createdDirectInput );
				ownsDirectInput = true;
			}
			else
				directInput = existingDirectInput;

			// get mouse device
			{
				void* device;
				f.DeviceGuid mouseGuid = Aq4ILujJjfYad99lRo.ComInterop.dXPcwJfEIf;
				result = DirectInputApi.IDirectInput8.UDhcHXtni( ( void* )directInput, ref mouseGuid, out device, null );

				if( HResult.Failed( result ) )
				{
					Log.Warning( Base64Strings.ad("UwB5AHMAdABlAG0ATQBvAHUAcwBlAEQAZQB2AGkAYwBlADoAIABEAGkAcgBlAGMAdABJAG4AcAB1AHQAOgAgAFMAZQB0AEQAYQB0AGEARgBvAHIAbQBhAHQAIABmAGEAaQBsAGUAZAAuAA==") );
					return false;
				}
				mouseDevice = ( g.DeviceApi* )( device );
			}

			result = g.DeviceApi.WC1S0UPAS( ( void* )mouseDevice, Aq4ILujJjfYad99lRo.ComInterop.bi() );
			if( HResult.Failed( result ) )
			{
				Log.Warning( Base64Strings.ad("UwB5AHMAdABlAG0ATQBvAHUAcwBlAEQAZQB2AGkAYwBlADoAIABEAGkAcgBlAGMAdABJAG4AcAB1AHQAOgAgAFMAZQB0AEQAYQB0AGEARgBvAHIAbQBhAHQAIABmAGEAaQBsAGUAZAAuAA==") );
				return false;
			}

			// set coop level
			result = g.DeviceApi.fKys7p5FV( ( void* )mouseDevice, windowHandle, 6u );
			// This code is negative as an Int32, so it must be tested before the general Failed
			// check or it would only get the generic message.
			if( result == unchecked( ( Int32 )0x80004001 ) )
			{
				Log.Warning( Base64Strings.ad("UwB5AHMAdABlAG0ATQBvAHUAcwBlAEQAZQB2AGkAYwBlADoAIABEAGkAcgBlAGMAdABJAG4AcAB1AHQAOgAgAFMAZQB0AEMAbwBvAHAAZQByAGEAdABpAHYAZQBMAGUAdgBlAGwAIAByAGUAdAB1AHIAbgBlAGQAIABEAEkARQBSAFIAXwBVAE4AUwBVAFAAUABPAFIAVABFAEQALgAgAEYAbwByACAAcwBlAGMAdQByAGkAdAB5ACAAcgBlAGEAcwBvAG4AcwAsACAAYgBhAGMAawBnAHIAbwB1AG4AZAAgAGUAeABjAGwAdQBzAGkAdgBlACAAbQBvAHUAcwBlACAAYQBjAGMAZQBzAHMAIABpAHMAIABuAG8AdAAgAGEAbABsAG8AdwBlAGQALgA=") );
				return false;
			}
			if( HResult.Failed( result ) )
			{
				Log.Warning( Base64Strings.ad("UwB5AHMAdABlAG0ATQBvAHUAcwBlAEQAZQB2AGkAYwBlADoAIABEAGkAcgBlAGMAdABJAG4AcAB1AHQAOgAgAFMAZQB0AEMAbwBvAHAAZQByAGEAdABpAHYAZQBMAGUAdgBlAGwAIABmAGEAaQBsAGUAZAAuAA==") );
				return false;
			}

			// The result of this call is ignored, so InitInternal reports success even if it
			// fails, and GetPosition repeats the same call after a failed read.
			g.DeviceApi.UDhcHXtni( ( void* )mouseDevice );
			return true;
		}

		void ShutdownInternal()
		{
			// The device is released before DirectInput, and each pointer is nulled so a repeated
			// call does nothing.
			if( mouseDevice != null )
			{
				g.DeviceApi.sooKP4Xxi( ( void* )mouseDevice );
				g.DeviceApi.StgwWxXTY( ( void* )mouseDevice );
				mouseDevice = null;
			}

			if( directInput != null )
			{
				if( ownsDirectInput )
					DirectInputApi.IDirectInput8.StgwWxXTY( ( void* )directInput );
				directInput = null;
			}
		}

		public DevicePosition GetPosition()
		{
			// With no device, the position is zero rather than an error.
			if( mouseDevice == null )
				return new DevicePosition( Vec3i.Zero );

			sq7DsFCniheRiiUbHo.DeviceState state = default( sq7DsFCniheRiiUbHo.DeviceState );
			int result = g.DeviceApi.an( ( void* )mouseDevice,
				( uint )sizeof( sq7DsFCniheRiiUbHo.DeviceState ), ( void* )&state );
			if( HResult.Failed( result ) )
			{
				// After a failed read, this call is repeated for as long as it returns the
				// ComInterop.kHiDbWTWr() value. The position still comes back as zero, and the
				// next GetPosition reads again.
				result = g.DeviceApi.UDhcHXtni( ( void* )mouseDevice );
				while( result == Aq4ILujJjfYad99lRo.ComInterop.kHiDbWTWr() )
					result = g.DeviceApi.UDhcHXtni( ( void* )mouseDevice );

				return new DevicePosition( Vec3i.Zero );
			}
			else
				return new DevicePosition( new Vec3i( state.StgwWxXTY, state.UDhcHXtni, state.sooKP4Xxi ) );
		}

		public struct DevicePosition
		{
			Vec3i position;

			/// <summary>
			/// Only code in this assembly can build a position, so callers just read Position.
			/// </summary>
			internal DevicePosition( Vec3i position )
			{
				this.position = position;
			}

			public Vec3i Position
			{
				get
				{
					return position;
				}
			}
		}
	}
}

namespace NativeHelpers
{
	using System.Runtime.InteropServices;

	internal struct HResult
	{
		public const string NativeLibraryName = "DirectInputNativeWrapper.dll";
		public const CallingConvention NativeCallConvention = CallingConvention.Cdecl;

		public const int MaxPath = 260;

		/// <summary>
		/// Any negative value counts as failure, as with COM HRESULTs, while zero and positive
		/// values count as success. For example, 1 passes, but 0x80004001 cast to Int32 is negative
		/// and fails.
		/// </summary>
		public static bool Failed( int result )
		{
			return result < 0;
		}
	}
}
