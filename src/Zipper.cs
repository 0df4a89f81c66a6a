/*
 * Converts strings to and from Base64 text. The text holds a 4-byte length prefix followed by
 * BZip2 data of the string's UTF-8 bytes, and SceneBase uses it to pack requests and unpack
 * replies.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using ICSharpCode.SharpZipLib.BZip2;

	[Serializable]
    public struct Zipper{
        public static string ZipString(string sBuffer){
			MemoryStream compressedStream=null;
            BZip2OutputStream compressorStream=null;
			compressedStream=new MemoryStream();			
			string compData;
			byte[] buff;
			buff=Encoding.UTF8.GetBytes(sBuffer);
			int numOfBytes=buff.Length;
			using(BinaryWriter bw=new BinaryWriter(compressedStream, Encoding.UTF8)){		
				// The uncompressed UTF-8 byte count goes ahead of the BZip2 data, so UnzipString
				// knows how many bytes to read back.
				bw.Write(numOfBytes);		
				compressorStream =new BZip2OutputStream(compressedStream);
				compressorStream.Write(buff,0,numOfBytes);				
				// Closing the compressor before ToArray writes the final compressed block into the
				// buffer.
				compressorStream.Close();
				compData=Convert.ToBase64String(compressedStream.ToArray());
				compressedStream.Close();
				bw.Close();								
			}
			if(compressorStream!=null) compressorStream.Dispose();
			if(compressedStream!=null)compressedStream.Dispose();
			return compData;				
        }		
		public static string UnzipString(string compbytes){
			string returncompress=string.Empty;
			// An empty string returns an empty string without decoding.
			if(compbytes!=string.Empty){
				MemoryStream compressedStream=null;
				BZip2InputStream deCompressor=null;
				compressedStream=new MemoryStream(Convert.FromBase64String(compbytes));
				using(BinaryReader br=new BinaryReader(compressedStream, System.Text.Encoding.UTF8)){
					int numOfBytes=br.ReadInt32();
					// The first 4 bytes are the length written by ZipString.
					if(numOfBytes<0) throw new FormatException("Invalid length prefix.");
					deCompressor=new BZip2InputStream(compressedStream);
					byte[] buff;
					using(MemoryStream output=new MemoryStream()){
						byte[] chunk=new byte[4096];
						int remaining=numOfBytes;
						int read;
						// Reads chunks of up to 4096 bytes and stops at the prefixed length or at
						// the end of the stream; for example, a prefix of 10000 reads 4096, 4096
						// and then 1808.
						while(remaining>0 && (read=deCompressor.Read(chunk,0,Math.Min(chunk.Length,remaining)))>0){
							output.Write(chunk,0,read);
							remaining-=read;
						}
						buff=output.ToArray();
					}
					deCompressor.Close();
					compressedStream.Close();
					returncompress=Encoding.UTF8.GetString(buff);
					br.Close();
				}
				if(deCompressor!=null) deCompressor.Dispose();
				if(compressedStream!=null)compressedStream.Dispose();
			}			
			return returncompress;
		}
		
	}
