/*
 * Packs every chart in values into one zip archive built in memory, one entry per chart named from
 * its ID and image type. It then copies the finished archive to response.
 */
using System.IO;

namespace Sollavo.Util.Export
{
	public class ChartExporter : IBinaryExporter
	{
		public ChartExporter()
		{}

		public void export(Stream response, object[] values) 
		{	
			int bufferSize = 2048;
			byte[] bytes;
		
			MemoryStream outputStream = new MemoryStream();
			
			ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream = 
				new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(outputStream);
			
			// Each element of values is cast to a chart, so any other type throws
			// InvalidCastException.
			foreach(Dundas.Charting.WebControl.Chart theChart in values) 
			{
				MemoryStream imageStream  = new MemoryStream();
				theChart.Save(imageStream);			
				imageStream.Position = 0;
				bytes = new byte[imageStream.Length];
				imageStream.Read(bytes, 0, bytes.Length);
			
				zipStream.SetLevel(9);
			
				ICSharpCode.SharpZipLib.Zip.ZipEntry newEntry =
					new ICSharpCode.SharpZipLib.Zip.ZipEntry(theChart.ID+ "." +theChart.ImageType.ToString());
				zipStream.PutNextEntry(newEntry);
				zipStream.Write(bytes, 0, bytes.Length);
			}
			// Finish completes the archive before the memory stream is rewound and copied out.
			zipStream.Finish();
		
			outputStream.Position = 0;

			bytes = new byte[bufferSize];

			do 
			{
				// bufferSize is reused as the count just read. The loop ends when Read returns 0
				// at the end of the archive.
				bufferSize = outputStream.Read(bytes, 0, bufferSize);
				if (bufferSize <= 0) break;
				response.Write(bytes, 0, bufferSize);
			} while( true );

			zipStream.Close();
		}

		
	}
}
