#region Using Directives
using System;
using System.IO;
using Engine;
using Xunit;
#endregion

/// <summary>
/// Downloads through the bridge as the plug-in starts it, with the stand-in plug-in.
/// </summary>
public class WebPlayerBridgeTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own random folder.
	/// </summary>
	string directory = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
	string cacheDirectory;
	WebPlayerBridgeClass bridge;

	public WebPlayerBridgeTests()
	{
		cacheDirectory = Path.Combine( directory, "cache" );
		Directory.CreateDirectory( directory );
		// Start replaces the shared instance, so the bridge is taken straight after it.
		EngineApp.Start( IntPtr.Zero, WebPlayerBridgeClass.RequiredWebPlayerVersion, AppContext.BaseDirectory, "", "tests", cacheDirectory );
		bridge = EngineApp.Instance.WebPlayerBridge;
	}

	public void Dispose()
	{
		Directory.Delete( directory, true );
	}

	string WriteFile( string name, byte[] data )
	{
		string path = Path.Combine( directory, name );
		File.WriteAllBytes( path, data );
		return path;
	}

	[Fact]
	public void DownloadsFilesIntoMemory()
	{
		byte[] first = { 1, 2, 3, 0, 255 };
		byte[] second = new byte[ 3000 ];
		new Random( 1 ).NextBytes( second );
		string firstPath = WriteFile( "first.bin", first );
		string secondPath = WriteFile( "second.bin", second );

		WebPlayerBridgeClass.DownloadFileItem named = bridge.BeginDownloadFile( firstPath, "first.bin" );
		WebPlayerBridgeClass.DownloadFileItem unnamed = bridge.BeginDownloadFile( "file://" + secondPath, null, 3000, null );

		// DownloadFiles lists items in the order they were begun.
		Assert.Equal( new[] { named, unnamed }, bridge.DownloadFiles );
		Assert.Equal( Path.Combine( cacheDirectory, "first.bin" ), named.DestinationFileName );
		Assert.Equal( "", unnamed.DestinationFileName );
		Assert.Equal( WebPlayerBridgeClass.DownloadFileItem.States.Downloaded, named.State );
		Assert.Equal( WebPlayerBridgeClass.DownloadFileItem.States.Downloaded, unnamed.State );
		Assert.Equal( 5u, named.DownloadedBytes );

		byte[] data;
		Assert.True( named.GetDownloadedData( 0, out data ) );
		Assert.Equal( first, data );
		Assert.True( unnamed.GetDownloadedData( 0, out data ) );
		Assert.Equal( second, data );

		// Once the buffer is deleted, GetDownloadedData returns false and sets data to null.
		named.DeleteDownloadingBuffer();
		Assert.False( named.GetDownloadedData( 0, out data ) );
		Assert.Null( data );
	}

	[Fact]
	public void FailedAndRefusedDownloads()
	{
		string missingPath = Path.Combine( directory, "missing.bin" );
		WebPlayerBridgeClass.DownloadFileItem missing = bridge.BeginDownloadFile( missingPath, "missing.bin" );
		Assert.Equal( WebPlayerBridgeClass.DownloadFileItem.States.Error, missing.State );
		Assert.Contains( missingPath, missing.ErrorText );

		// An empty URL is refused with null and never added to DownloadFiles.
		Assert.Null( bridge.BeginDownloadFile( "", "empty.bin" ) );
		Assert.Equal( new[] { missing }, bridge.DownloadFiles );

		string path = WriteFile( "sized.bin", new byte[ 10 ] );
		// A declared size of 11 for a 10-byte file must end in Error.
		WebPlayerBridgeClass.DownloadFileItem wrongSize = bridge.BeginDownloadFile( path, "sized.bin", 11, "" );
		Assert.Equal( WebPlayerBridgeClass.DownloadFileItem.States.Error, wrongSize.State );
		Assert.Contains( path, wrongSize.ErrorText );
	}
}
