using System.IO;
using System.Web;

using ICSharpCode.SharpZipLib.Zip;

namespace Sollavo.Util.Export
{
	public class HttpFileExporter : IHttpExporter
	{
		public const string FILE_EXTENSION_TSV = "TSV";

		private Stream	m_dataIn;
		private string	m_contentMIMEType = "application/text";
		private string	m_fileExtension = FILE_EXTENSION_TSV;

		bool	m_embedInZipFile;
		string	m_embeddedZipFileName;

		// Constructors
		//
		public HttpFileExporter(Stream streamIn) :
			this(streamIn, "application/text", FILE_EXTENSION_TSV, false, null)
		{
		}

		public HttpFileExporter(Stream streamIn, string contentMIMEType) :
			this(streamIn, contentMIMEType, FILE_EXTENSION_TSV, false, null)
		{
		}

		public HttpFileExporter(Stream streamIn, bool embedInZipFile, string embeddedZipFileName) :
			this(streamIn, "application/text", FILE_EXTENSION_TSV, embedInZipFile, embeddedZipFileName)
		{
		}

		/// <summary>
		/// Zip mode replaces the given MIME type and extension with application/zip and zip. The
		/// property setters can still change them afterwards.
		/// </summary>
		private HttpFileExporter(Stream streamIn, string contentMIMEType, string fileExtension, bool embedInZipFile, string embeddedZipFileName)
		{
			m_dataIn				= streamIn;
			m_embedInZipFile		= embedInZipFile;
			m_embeddedZipFileName	= embeddedZipFileName;

			// If the final result is going to be a zip file, set the appropriate mime-type and file extension.
			//
			if (m_embedInZipFile)
			{
				m_contentMIMEType = "application/zip";
				m_fileExtension = "zip";
			}
			else
			{
				m_contentMIMEType = contentMIMEType;
				m_fileExtension = fileExtension;
			}
		}

		// Public properties
		//
		public string ContentMIMEType
		{
			set { m_contentMIMEType = value; }
			get	{ return m_contentMIMEType; }
		}

		public string FileExtension
		{
			set { m_fileExtension = value; }
			get	{ return m_fileExtension; }
		}

		// IExporter methods
		//
		private void exportInZipFile(Stream response)
		{
			ZipOutputStream	zipOut = new ZipOutputStream(response);

			// Compression level ranges from 0 to 9.  0 is for uncompressed.
			//
			zipOut.SetLevel(5);

			// With Zip64 off, no Zip64 extension data is written, so entries stay in the classic
			// zip format.
			zipOut.UseZip64 = UseZip64.Off;

			// Add the data as a new entry to the zip file.
			//
			ZipEntry	ze = new ZipEntry(m_embeddedZipFileName);
			// The entry name is the file name shown inside the archive.
			zipOut.PutNextEntry(ze);

			// Copy the data from the input stream to the output (zip) stream.
			//
			byte[]	buffer = new byte[1000];
			int		len = m_dataIn.Read(buffer, 0, buffer.Length);
			while (len > 0)
			{
				zipOut.Write(buffer, 0, len);
				len = m_dataIn.Read(buffer, 0, buffer.Length);
			}

			// The input is closed once it has been fully copied, so the data can be exported only
			// once.
			m_dataIn.Close();

			// Finalize the ZIPning.
			//
			zipOut.Finish();

			// This needs to be called, otherwise we will get an exception when the
			// Export() call on the HttpFileExporter completes.
			//
			zipOut.Close();
		}

		/// <summary>
		/// Copies the whole input stream to the response in 1000-byte chunks, through a single zip
		/// entry when that was requested.
		/// </summary>
		public void export(Stream response)
		{
			if (m_embedInZipFile)
			{
				exportInZipFile(response);
			}
			else
			{
				// Copy the data from the input stream to the output stream.
				//
				byte[]	buffer = new byte[1000];
				int		len = m_dataIn.Read(buffer, 0, buffer.Length);
				while (len > 0)
				{
					response.Write(buffer, 0, len);
					len = m_dataIn.Read(buffer, 0, buffer.Length);
				}

				// As in zip mode, the input is used up by the first export.
				m_dataIn.Close();
			}
		}
	}
}
