#region Using Directives
using System;
using System.IO;
using System.Runtime.InteropServices;
#endregion

namespace Engine
{
	/// <summary>
	/// The running application; its bridge talks to the web player plug-in.
	/// </summary>
	public class EngineApp
	{
		static EngineApp instance;

		WebPlayerBridgeClass webPlayerBridge;

		public static EngineApp Instance
		{
			get { return instance; }
		}

		public WebPlayerBridgeClass WebPlayerBridge
		{
			get { return webPlayerBridge; }
		}

		/// <summary>
		/// Called by the plug-in when the page starts the application: creates the bridge, binds it to
		/// the exports of <b>Engine.WebPlayer.dll</b> in this assembly's folder and sets <see cref="Instance"/>.
		/// </summary>
		public static void Start( IntPtr pluginInstancePointer, WebPlayerVersion webPlayerVersion, string executableDirectoryPath,
			string sourceApplicationDataUrl, string webBrowserInfo, string applicationCacheDirectoryFilePath )
		{
			string directory = Path.GetDirectoryName( typeof( EngineApp ).Assembly.Location );
			IntPtr library = NativeLibrary.Load( Path.Combine( directory, "Engine.WebPlayer.dll" ) );

			WebPlayerBridgeClass bridge = new WebPlayerBridgeClass();
			bridge.pluginInstancePointer = pluginInstancePointer;
			bridge.webPlayerVersion = webPlayerVersion;
			bridge.executableDirectoryPath = executableDirectoryPath;
			bridge.sourceApplicationDataUrl = sourceApplicationDataUrl;
			bridge.webBrowserInfo = webBrowserInfo;
			bridge.applicationCacheDirectoryFilePath = applicationCacheDirectoryFilePath;

			bridge.webPlayer_MemoryAlloc = GetExport<WebPlayerBridgeClass.WebPlayer_MemoryAllocDelegate>( library );
			bridge.webPlayer_MemoryFree = GetExport<WebPlayerBridgeClass.WebPlayer_MemoryFreeDelegate>( library );
			bridge.webPlayer_CallFunction = GetExport<WebPlayerBridgeClass.WebPlayer_CallFunctionDelegate>( library );
			bridge.webPlayer_BeginDownloadFile = GetExport<WebPlayerBridgeClass.WebPlayer_BeginDownloadFileDelegate>( library );
			bridge.downloadFileItem_GetState = GetExport<WebPlayerBridgeClass.DownloadFileItem_GetStateDelegate>( library );
			bridge.downloadFileItem_GetErrorText = GetExport<WebPlayerBridgeClass.DownloadFileItem_GetErrorTextDelegate>( library );
			bridge.downloadFileItem_GetDownloadedData = GetExport<WebPlayerBridgeClass.DownloadFileItem_GetDownloadedDataDelegate>( library );
			bridge.downloadFileItem_GetDownloadedBytes = GetExport<WebPlayerBridgeClass.DownloadFileItem_GetDownloadedBytesDelegate>( library );
			bridge.downloadFileItem_DeleteDownloadingBuffer = GetExport<WebPlayerBridgeClass.DownloadFileItem_DeleteDownloadingBufferDelegate>( library );

			EngineApp app = new EngineApp();
			app.webPlayerBridge = bridge;
			instance = app;
		}

		/// <summary>
		/// Binds the plug-in's export that is named as the delegate type less "Delegate".
		/// </summary>
		static T GetExport<T>( IntPtr library ) where T : Delegate
		{
			string name = typeof( T ).Name;
			name = name.Substring( 0, name.Length - "Delegate".Length );
			return Marshal.GetDelegateForFunctionPointer<T>( NativeLibrary.GetExport( library, name ) );
		}
	}
}
