#region Using Directives
using System;
using System.IO;
using Engine;
#endregion

/// <summary>
/// Does the plug-in's part: starts the application, then downloads each file named on the command
/// line through the bridge, as an application would, and prints what became of it.
/// </summary>
static class Program
{
	static void Main( string[] args )
	{
		string cacheDirectory = Path.Combine( Path.GetTempPath(), "EngineExampleCache" );
		EngineApp.Start( IntPtr.Zero, WebPlayerBridgeClass.RequiredWebPlayerVersion, AppContext.BaseDirectory, "", "example", cacheDirectory );

		foreach( string url in args )
		{
			WebPlayerBridgeClass.DownloadFileItem item = EngineApp.Instance.WebPlayerBridge.BeginDownloadFile( url, Path.GetFileName( url ) );
			if( item == null )
			{
				Console.WriteLine( "'{0}': refused", url );
				continue;
			}

			Console.WriteLine( "'{0}': {1}, {2} bytes, destination '{3}'", url, item.State, item.DownloadedBytes, item.DestinationFileName );
			byte[] data;
			if( item.GetDownloadedData( 0, out data ) )
				Console.WriteLine( "  data: {0} bytes", data.Length );
			else
				Console.WriteLine( "  error: {0}", item.ErrorText );
		}
	}
}
