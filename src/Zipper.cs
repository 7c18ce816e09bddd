/*
 * Compresses an ASCII string with BZip2 into Base64 text and back. The compressed data is prefixed
 * with the string's length, so decompression knows how many bytes to read.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.BZip2;



    [Serializable]
	public struct Zipper
	{

	public static string ZipString(string sBuffer)
	{
	    MemoryStream ms = null;
	    BZip2OutputStream s = null;
	    try 
	    {
	  		ms = new MemoryStream();
	        // pack the inbound string into a byte array
	        var datalength = sBuffer.Length;
	        // The length goes first as an uncompressed 4-byte little-endian Int32 written by
	        // BinaryWriter. The BZip2 data follows in the same MemoryStream.
	        using (var writer = new BinaryWriter(ms, Encoding.ASCII))
	        {
	          writer.Write(datalength);
	  
	          s = new BZip2OutputStream(ms);
	
	          // ASCII gives one byte per character, so the byte count equals sBuffer.Length.
	          // Characters outside ASCII become '?'.
	          s.Write(Encoding.ASCII.GetBytes(sBuffer), 0, sBuffer.Length);
	          // Closing the BZip2 stream writes its final block before ToArray reads the buffer.
	          // ToArray still works on a closed MemoryStream.
	          s.Close();
	          var result = Convert.ToBase64String(ms.ToArray());
	          ms.Close();
	          writer.Close();
	
	          return result;
	        }
	    } 
	    finally 
	    {
	        // The streams are disposed whether the method returns or throws.
	        if (s != null)
	            ((IDisposable)s).Dispose();
	        if (ms != null)
	            ((IDisposable)ms).Dispose();
	    }
	}

	public static string UnzipString(string compbytes)
	{
	    MemoryStream ms = null;
	    BZip2InputStream s = null;
	    try 
	    {
	        ms = new MemoryStream(Convert.FromBase64String(compbytes));
	        using (var reader = new BinaryReader(ms, Encoding.ASCII))
	        {
	          // The header is read before BZip2InputStream wraps the stream, so decompression
	          // starts after those 4 bytes.
	          var datalength = reader.ReadInt32();
	          
	          s = new BZip2InputStream(ms);
	          var result = new byte[datalength];
	          s.Read(result, 0, result.Length);
	          s.Close();
	         ms.Close();
	         var unzippedString = Encoding.ASCII.GetString(result);
	          reader.Close();
	          return unzippedString;
	        }
    	} 
	    finally 
	    {
	        if (s != null)
	            ((IDisposable)s).Dispose();
	        if (ms != null)
	            ((IDisposable)ms).Dispose();
	    }
	}

}
