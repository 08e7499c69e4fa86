using System.IO;
using System.IO.Compression;

/// <summary>
/// Unpacks the gzip bodies the game server sends. Data that does not start with the gzip magic
/// bytes is handed back as it is.
/// </summary>
public static class GZipArchiveCall
{
	public static byte[] CallDecompress( byte[] data )
	{
		if( data == null || data.Length < 2 || data[0] != 0x1f || data[1] != 0x8b ){
			return data ?? new byte[0];
		}
		using( MemoryStream input = new MemoryStream( data ) )
		using( GZipStream gzip = new GZipStream( input, CompressionMode.Decompress ) )
		using( MemoryStream output = new MemoryStream() ){
			gzip.CopyTo( output );
			return output.ToArray();
		}
	}
}
