/*
 * Bridges managed code to a native browser plugin whose exported functions are held as delegates
 * with a plugin instance pointer. Values cross the boundary as a type tag plus a pointer to a data
 * block allocated by the plugin's own allocator. BeginDownloadFile starts a native download, wraps
 * the returned handle in a DownloadFileItem and records it in a list. Each item then queries
 * state, error text, progress and data by reaching the bridge through
 * EngineApp.Instance.WebPlayerBridge. The delegate fields and plugin pointer must be assigned
 * before any member here is used, since every call goes straight through them.
 */
#region Using Directives
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
#endregion

namespace Engine
{
	/// <summary>
	/// Interacts with the player's plugin <b>Engine.WebPlayer.dll</b> that must be included into the page.
	/// </summary>
	public class WebPlayerBridgeClass
	{
		//WebPlayer version
		internal WebPlayerVersion webPlayerVersion;

		//directories
		internal string executableDirectoryPath;
		internal string sourceApplicationDataUrl;
		internal string webBrowserInfo;
		/// <summary>
		/// Base folder that BeginDownloadFile joins relative destination names onto.
		/// </summary>
		internal string applicationCacheDirectoryFilePath;

		//export functions from Engine.WebPlayer.dll
		internal IntPtr pluginInstancePointer;
		/// <summary>
		/// Data blocks for outgoing values come from this allocator. Native memory handed back,
		/// such as error text and flagged download data, is released through webPlayer_MemoryFree.
		/// </summary>
		internal WebPlayer_MemoryAllocDelegate webPlayer_MemoryAlloc;
		internal WebPlayer_MemoryFreeDelegate webPlayer_MemoryFree;
		/// <summary>
		/// Takes a method name, a pointer to an array of WebPlayerValue, the array length and a
		/// pointer for the returned value.
		/// </summary>
		internal WebPlayer_CallFunctionDelegate webPlayer_CallFunction;

		/// <summary>
		/// Returns a native download handle, or zero when the download could not be started.
		/// </summary>
		internal WebPlayer_BeginDownloadFileDelegate webPlayer_BeginDownloadFile;
		internal DownloadFileItem_GetStateDelegate downloadFileItem_GetState;
		internal DownloadFileItem_GetErrorTextDelegate downloadFileItem_GetErrorText;
		internal DownloadFileItem_GetDownloadedDataDelegate downloadFileItem_GetDownloadedData;
		internal DownloadFileItem_GetDownloadedBytesDelegate downloadFileItem_GetDownloadedBytes;
		internal DownloadFileItem_DeleteDownloadingBufferDelegate downloadFileItem_DeleteDownloadingBuffer;

		/// <summary>
		/// Minimum plugin version this bridge expects.
		/// </summary>
		static WebPlayerVersion requiredWebPlayerVersion = new WebPlayerVersion(1, 4, 0, 0);

		public static WebPlayerVersion RequiredWebPlayerVersion
		{
			get { return requiredWebPlayerVersion; }
		}

		public WebPlayerVersion WebPlayerVersion
		{
			get { return webPlayerVersion; }
		}

		public string ExecutableDirectoryPath
		{
			get { return executableDirectoryPath; }
		}

		public string SourceApplicationDataUrl
		{
			get { return sourceApplicationDataUrl; }
		}

		public string WebBrowserInfo
		{
			get { return webBrowserInfo; }
		}

		public string ApplicationCacheDirectoryFilePath
		{
			get { return applicationCacheDirectoryFilePath; }
		}

		/// <summary>
		/// Cdecl with Unicode marshalling, so string arguments reach the plugin as UTF-16.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate IntPtr WebPlayer_BeginDownloadFileDelegate(IntPtr pluginInstance, string url, string relativeDestinationFileName, uint checkFileSize, string checkMD5Hash);

		/// <summary>
		/// Tag telling how to read data. Null pairs with a zero pointer.
		/// </summary>
		internal enum WebPlayerTypes : int
		{
			Null,
			Integer,
			Double,
			Boolean,
			String,
		}

		/// <summary>
		/// Tagged value passed across the boundary, with data owned by the plugin's allocator.
		/// </summary>
		internal struct WebPlayerValue
		{
			public WebPlayerTypes type;
			public IntPtr data;
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe delegate bool WebPlayer_CallFunctionDelegate(IntPtr pluginInstance, string methodName, void* arguments, int argumentCount, void* returnValue);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate IntPtr WebPlayer_MemoryAllocDelegate(int size);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate void WebPlayer_MemoryFreeDelegate(IntPtr pointer);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate DownloadFileItem.States DownloadFileItem_GetStateDelegate(IntPtr fileItem);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate IntPtr DownloadFileItem_GetErrorTextDelegate(IntPtr fileItem);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal delegate bool DownloadFileItem_GetDownloadedDataDelegate(IntPtr fileItem, float readFileTimeout, out uint size, out IntPtr data,
			[MarshalAs(UnmanagedType.U1)] out bool needFreeData);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate void DownloadFileItem_DeleteDownloadingBufferDelegate(IntPtr fileItem);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		internal delegate uint DownloadFileItem_GetDownloadedBytesDelegate(IntPtr fileItem);

		/// <summary>
		/// Reads data according to the tag. A Null or unrecognised tag yields null, and strings are
		/// read up to the first zero character.
		/// </summary>
		unsafe object GetValueFromWebPlayerValue(WebPlayerValue value)
		{
			void* pointer = value.data.ToPointer();
			object returnValue = null;
			switch (value.type)
			{
			case WebPlayerTypes.Integer:
				returnValue = *(int*)pointer;
				break;
			case WebPlayerTypes.Double:
				returnValue = *(double*)pointer;
				break;
			case WebPlayerTypes.Boolean:
				// One byte is read, and any nonzero value counts as true, matching the single byte
				// written by SetValueToWebPlayerValue.
				returnValue = (*(sbyte*)pointer) != 0;
				break;
			case WebPlayerTypes.String:
				returnValue = new string( (char*)pointer );
				break;
			}
			return returnValue;
		}

		/// <summary>
		/// Fills destination and allocates its data block with the plugin allocator. Sizes are 1
		/// byte for bool, 4 for integers, 8 for floating values, and (length + 1) * 2 for strings.
		/// </summary>
		unsafe void SetValueToWebPlayerValue(object value, WebPlayerValue* destination)
		{
			if( value == null )
			{
				destination->type = WebPlayerTypes.Null;
				destination->data = IntPtr.Zero;
				return;
			}

			if( value is bool )
			{
				destination->type = WebPlayerTypes.Boolean;
				destination->data = webPlayer_MemoryAlloc( 1 );
				*(bool*)destination->data.ToPointer() = (bool)value;
			}
			else if( value is sbyte || value is byte || value is char || value is short || value is ushort || value is int )
			{
				//Integer
				int intValue = 0;
				// Every type accepted by this branch fits in int, so this widens. The catch leaves
				// 0.
				try { intValue = Convert.ToInt32( value ); }
				catch { }
				destination->type = WebPlayerTypes.Integer;
				destination->data = webPlayer_MemoryAlloc( 4 );
				*(int*)destination->data.ToPointer() = intValue;
			}
			else if( value is float )
			{
				//Double
				destination->type = WebPlayerTypes.Double;
				// A float is widened to double, so 1.5f is stored as 1.5.
				destination->data = webPlayer_MemoryAlloc( 8 );
				*(double*)destination->data.ToPointer() = (float)value;
			}
			else if( value is double )
			{
				destination->type = WebPlayerTypes.Double;
				destination->data = webPlayer_MemoryAlloc( 8 );
				*(double*)destination->data.ToPointer() = (double)value;
			}
			else
			{
				//String
				destination->type = WebPlayerTypes.String;
				// Any other type, including long, uint and decimal, is sent as its ToString text.
				// For "ab", (2 + 1) * 2 = 6 bytes holds two UTF-16 chars plus the terminator.
				string str = value.ToString();
				destination->data = webPlayer_MemoryAlloc( ( str.Length + 1 ) * 2 );
				char* pDest = (char*)destination->data.ToPointer();
				for( int n = 0; n < str.Length; n++ )
					pDest[ n ] = str[ n ];
				// The terminator is required because readers scan until a zero character.
				pDest[ str.Length ] = (char)0;
			}
		}

		/// <summary>
		/// Null name and hash are replaced with empty strings before marshalling. Other arguments
		/// pass to the plugin unchanged.
		/// </summary>
		public DownloadFileItem BeginDownloadFile(string url, string relativeDestinationFileName, uint checkFileSize, string checkMD5Hash)
		{
			if( relativeDestinationFileName == null )
				relativeDestinationFileName = "";
			if( checkMD5Hash == null )
				checkMD5Hash = "";

			IntPtr fileItem = webPlayer_BeginDownloadFile( pluginInstancePointer, url, relativeDestinationFileName, checkFileSize, checkMD5Hash );
			// On failure, null is returned and nothing is recorded.
			if( fileItem == IntPtr.Zero )
				return null;

			DownloadFileItem item = new DownloadFileItem();
			item.fileItem = fileItem;
			item.url = url;
			item.destinationFileName = "";
			// An empty name leaves DestinationFileName empty. Otherwise, for example, cache
			// "C:\cache" with "a\b.zip" gives "C:\cache\a\b.zip".
			if( relativeDestinationFileName != "" )
				item.destinationFileName = Path.Combine( ApplicationCacheDirectoryFilePath, relativeDestinationFileName );
			item.checkFileSize = checkFileSize;
			item.checkMD5Hash = checkMD5Hash;
			// Every started item is kept. No member of this class removes items.
			downloadFiles.Add( item );

			return item;
		}

		public DownloadFileItem BeginDownloadFile(string url, string relativeDestinationFileName)
		{
			// Passes 0 and an empty hash as the check values.
			return BeginDownloadFile( url, relativeDestinationFileName, 0, "" );
		}

		List<DownloadFileItem> downloadFiles = new List<DownloadFileItem>();

		public ReadOnlyCollection<DownloadFileItem> DownloadFiles
		{
			// AsReadOnly wraps the live list, so the view also shows items added later.
			get { return downloadFiles.AsReadOnly(); }
		}

		/// <summary>
		/// Represents a download file item.
		/// </summary>
		public sealed class DownloadFileItem
		{
			/// <summary>
			/// Native handle passed to every plugin query for this item.
			/// </summary>
			internal IntPtr fileItem;

			//info
			internal string url;
			internal string destinationFileName;
			internal uint checkFileSize;
			internal string checkMD5Hash;

			/// <summary>
			/// Internal constructor, so only the bridge creates items.
			/// </summary>
			internal DownloadFileItem()
			{
			}

			public enum States
			{
				JustAddedForDownload,
				Downloading,
				Downloaded,
				Error,
			}

			public string Url
			{
				get { return url; }
			}

			public string DestinationFileName
			{
				get { return destinationFileName; }
			}

			public uint CheckFileSize
			{
				get { return checkFileSize; }
			}

			public string CheckMD5Hash
			{
				get { return checkMD5Hash; }
			}

			public States State
			{
				get
				{
					// The plugin is queried on every read. No state is cached.
					WebPlayerBridgeClass instance = EngineApp.Instance.WebPlayerBridge;
					return instance.downloadFileItem_GetState( fileItem );
				}
			}

			public unsafe string ErrorText
			{
				get
				{
					WebPlayerBridgeClass instance = EngineApp.Instance.WebPlayerBridge;
					IntPtr pString = instance.downloadFileItem_GetErrorText( fileItem );
					// The text is copied into a managed string before the native buffer is freed,
					// because reading after the free would touch released memory.
					string str = new string( (char*)pString.ToPointer() );
					instance.webPlayer_MemoryFree( pString );
					return str;
				}
			}

			/// <summary>
			/// buffer stays null when the plugin reports no data. Otherwise dataSize bytes are
			/// copied into a new managed array.
			/// </summary>
			public bool GetDownloadedData(float readFileTimeout, out byte[] buffer)
			{
				buffer = null;
				WebPlayerBridgeClass instance = EngineApp.Instance.WebPlayerBridge;

				uint dataSize;
				IntPtr dataPointer;
				bool needFreeData;
				bool result = instance.downloadFileItem_GetDownloadedData( fileItem, readFileTimeout, out dataSize, out dataPointer, out needFreeData );
				if( !result )
					return false;

				buffer = new byte[ (int)dataSize ];
				Marshal.Copy( dataPointer, buffer, 0, (int)dataSize );

				// The block is freed only when the plugin flags it. Otherwise the memory stays
				// owned by the plugin.
				if( needFreeData )
					instance.webPlayer_MemoryFree( dataPointer );

				return true;
			}

			public void DeleteDownloadingBuffer()
			{
				WebPlayerBridgeClass instance = EngineApp.Instance.WebPlayerBridge;
				// Only the handle is passed. What gets released is decided by the plugin.
				instance.downloadFileItem_DeleteDownloadingBuffer( fileItem );
			}

			public uint DownloadedBytes
			{
				get
				{
					WebPlayerBridgeClass instance = EngineApp.Instance.WebPlayerBridge;
					// Live byte count read from the plugin, usable as download progress.
					return instance.downloadFileItem_GetDownloadedBytes( fileItem );
				}
			}
		}

	}
}
