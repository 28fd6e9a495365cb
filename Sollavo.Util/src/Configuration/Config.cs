using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace Sollavo.Util.Configuration
{
	/// <summary>
	/// Base class for XML-serialised settings loaded from a file or URL. checkInstance polls the
	/// source at most once every ReloadDelay seconds and returns a freshly loaded copy when its
	/// timestamp changes.
	/// </summary>
	public abstract class Config
	{
		private string m_fullFileName;
		private Uri m_uri;
		/// <summary>
		/// Seconds between source checks in checkInstance.
		/// </summary>
		private int m_reloadDelay = 60; // default to 1 min				
		private DateTime m_timeStamp = DateTime.MinValue;
		private DateTime m_lastTimeCheck = DateTime.MinValue;
		protected bool m_instanceInitialised = false;

		[XmlIgnore]
		public string FullFileName
		{
			get { return m_fullFileName; }
			set { m_fullFileName = value; }
		}

		[XmlIgnore]
		public Uri Uri
		{
			get { return m_uri; }
			set { m_uri = value; }
		}

		[XmlIgnore]
		public DateTime TimeStamp
		{
			get { return m_timeStamp; }
			set { m_timeStamp = value; }
		}

		public int ReloadDelay
		{
			get { return m_reloadDelay; }
			set { m_reloadDelay = value; }
		}

		[XmlIgnore]
		public DateTime LastTimeCheck
		{
			get { return m_lastTimeCheck; }
			set { m_lastTimeCheck = value; }
		}

		[XmlIgnore]
		public bool IsMergeFileFormat { get; set; }

		// This flag determines whether the received full xml (after reading from file or URL)
		// should be subjected to env var replacement. This value should be 'set' at the top level
		// xml element level. In cases where the targetting xml does not have the replacement
		// variables, this flag can be set to false, so that the performance will be better.
		// NOTE: Env Var replacement will not would for xml files which are marked as MergeFile format.
		// Xml Merge Helper will take care of the Env Var replacement. 
		[XmlIgnore]
		public bool IsEnvVarReplacementAllowed { get; set; }


		public Config()
		{
			// Default env var replacement and use this when not required to save some CPU cycles at runtime.
			IsEnvVarReplacementAllowed = true;
		}

		public Config(Uri uri)
		{
			m_uri = uri;

			// Default env var replacement and use this when not required to save some CPU cycles at runtime.
			IsEnvVarReplacementAllowed = true;
		}

		public Config(string dirName, string fileName, bool isMergeFileFormat = false, bool isEnvVarReplacementAllowed = true)
		{
			m_fullFileName = dirName;

			// Joins with a backslash, which assumes Windows paths.
			if (!m_fullFileName.EndsWith("\\"))
			{
				m_fullFileName += "\\";
			}

			m_fullFileName += fileName;

			IsMergeFileFormat = isMergeFileFormat;

			// param from constructor
			IsEnvVarReplacementAllowed = isEnvVarReplacementAllowed;
		}

		protected static Config checkInstance(Config instance)
		{
			if (instance == null)
			{
				throw new Exception("You must call initConfig before accessing any of its members");
			}

			// Reload checks run only while InstanceInitialised is false.
			if (!instance.InstanceInitialised)
			{
				if (instance.LastTimeCheck.AddSeconds(instance.ReloadDelay) < DateTime.Now)		// Check whether config file is up-to-date every in every minute
				{
					DateTime newTimeStamp = DateTime.MinValue;
					// Set before checking, so a failing check still waits a full ReloadDelay
					// before trying again.
					instance.LastTimeCheck = DateTime.Now;

					if (instance.Uri != null)
					{
						checkUriExists(instance.Uri, out newTimeStamp);
					}
					else
					{
						if (instance.IsMergeFileFormat)
						{
							newTimeStamp = XmlMergeHelper.GetLastWriteTime(instance.FullFileName);
						}
						else
						{
							newTimeStamp = File.GetLastWriteTime(instance.FullFileName);
						}
					}

					// MinValue means the timestamp could not be read (for example a failed HEAD
					// request), so the current instance is kept instead of reloading.
					if (newTimeStamp != DateTime.MinValue)
					{
						// Check whether config file has been updated before the last time we checked
						if (instance.TimeStamp != newTimeStamp)
						{
							// Configurator needs to be reload and re-initialise its cache
							return instance.load();
						}
					}
				}
			}

			return instance;
		}

		public virtual Config load()
		{
			Config config;
			DateTime lastModified = DateTime.MinValue;
			string xml = string.Empty;
			if (m_uri != null)
			{
				xml = load(m_uri, out lastModified);
			}
			else
			{
				xml = load(m_fullFileName, out lastModified);
			}


			// Check if we have a ConfigEnvironment instance
			if (ConfigEnvironment.Instance != null)
			{
				// Do not perform any variable replacement, for MergeFile formats. This is because XMLMergeHelper will take
				// care of the replacement. We do not want to end up in excessive variable scan that won't be required.
				if (!IsMergeFileFormat)
				{
					// Check if environment variable replacement is allowed on this config file
					if (IsEnvVarReplacementAllowed)
					{
						xml = ConfigEnvironment.Instance.Replace(xml);
					}
				}
			}

			try
			{
				var serializerConfigs = new XmlSerializer(this.GetType());
				TextReader tr = new StringReader(xml);
				// Deserialises into the runtime subclass, so derived fields load and the result
				// can be cast back.
				config = (Config)serializerConfigs.Deserialize(tr);
				tr.Close();
			}
			catch (Exception ex)
			{
				throw new Exception($"Failed to deserialise configuration xml from {(m_uri != null ? m_uri.PathAndQuery : m_fullFileName)} with error {ex.Message}.", ex);
			}

			// The new object gets the source details, so later checkInstance calls compare against
			// this load.
			config.TimeStamp = lastModified;
			config.FullFileName = m_fullFileName;
			config.Uri = m_uri;
			config.IsMergeFileFormat = IsMergeFileFormat;
			config.IsEnvVarReplacementAllowed = IsEnvVarReplacementAllowed;
			return config;
		}

		public void save(bool isAppPoolRecycleRequired = false)
		{
			if (!String.IsNullOrEmpty(m_fullFileName))
			{
				var serializerConfigs = new XmlSerializer(this.GetType());
				var tw = new StreamWriter(m_fullFileName);
				serializerConfigs.Serialize(tw, this);
				tw.Close();
			}
			else if (m_uri != null)
			{
				throw new NotSupportedException("Saving a configuration to a URL is not supported.");
			}
		}


		[XmlIgnore]
		public bool InstanceInitialised
		{
			get { return m_instanceInitialised; }
			set { m_instanceInitialised = value; }
		}

		protected virtual string load(string fileName, out DateTime lastModified)
		{
			string xml = String.Empty;
			if (!File.Exists(fileName))
			{
				throw new Exceptions.UserVisibleException("A critical file is missing from the system: " + fileName);
			}

			if (IsMergeFileFormat)
			{
				xml = XmlMergeHelper.LoadAsString(fileName);
				lastModified = XmlMergeHelper.GetLastWriteTime(fileName);
			}
			else
			{
				lastModified = File.GetLastWriteTime(fileName);
				using (TextReader tr = getReader(fileName))
				{
					xml = tr.ReadToEnd();
				}
			}
			return xml;
		}

		protected virtual TextReader getReader(string fileName)
		{
			TextReader tr = null;
			try
			{
				tr = new StreamReader(fileName);
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to load configuration file " + fileName + ".", ex);
			}
			return tr;
		}

		protected string load(Uri uri, out DateTime lastModified)
		{
			if (!checkUriExists(uri, out lastModified))
			{
				// Reports m_uri, not the uri argument; both are the same when called from load().
				throw new Exceptions.UserVisibleException(string.Format("The URL {0} does not exist.", m_uri.AbsoluteUri));
			}

			string xml = string.Empty;
			try
			{
				var xrSettings = new XmlReaderSettings();
				// Builds the text from ReadOuterXml one node at a time; the XML declaration is not
				// copied.
				XmlReader xr = XmlReader.Create(uri.AbsoluteUri);
				while (xr.Read())
				{
					xml += xr.ReadOuterXml();
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Failed to load URL {0}.", uri.PathAndQuery), ex);
			}
			return xml;
		}

		protected virtual TextReader getXml(string fileName)
		{
			return new StreamReader(fileName);
		}

		/// <summary>
		/// Sends a HEAD request; true only for 200 OK. Other failures that are not WebException
		/// still propagate.
		/// </summary>
		private static bool checkUriExists(Uri uri, out DateTime lastModified)
		{
			bool uriExists = false;
			lastModified = DateTime.MinValue;

			try
			{
				//creating the HttpWebRequest
				var request = WebRequest.Create(uri);
				//setting the Request method HEAD, you can also use GET too.
				request.Method = "HEAD";
				//use the default windows Security Credentials
				request.Credentials = CredentialCache.DefaultCredentials;

				//getting the Web Response.
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					//use this line to see if status code == 200, if so we know the URL is valid
					if (response.StatusCode == HttpStatusCode.OK)
					{
						uriExists = true;
						lastModified = response.LastModified;
					}
				}
			}
			catch (WebException ex)
			{
				//so we know the Web page doesn't exist.
				var errorResponse = ex.Response as HttpWebResponse;
				if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound)
				{
					uriExists = false;
				}
			}
			return uriExists;
		}
	}
}
