using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using Json = System.Json;

using Mono.Data.Sqlite;

using Newtonsoft.Json;

using BelteLor.Data.Channel;
using BelteLor.Data.Comments;
using BelteLor.Data.Import;
using BelteLor.Data.Media;
using BelteLor.Data.Notifications;
using BelteLor.Data.PushNotifications;
using BelteLor.Utils;

namespace BelteLor.Data
{
	public class DataManager
    {
		/// <summary>
		/// Set by the private constructor, so it refers to the one DataManager that Instance hands
		/// out after first use.
		/// </summary>
		private static DataManager cInstance = null;

		// Public members
		public const string WebServiceBaseUrl = "http://www.videoportal.example/api/";

		/// <summary>
		/// Partner names are sent as the partner field and are part of the hashed string; the
		/// matching shared key is only appended to that string before hashing and is never sent as
		/// a field.
		/// </summary>
		public const string PartnerName_IOS = "iosapp";
		public const string PartnerSharedKey_IOS = "YOUR_IOS_PARTNER_SHARED_KEY";

		public const string PartnerName_Android = "androidapp";
		public const string PartnerSharedKey_Android = "YOUR_ANDROID_PARTNER_SHARED_KEY";

		/// <summary>
		/// Applied as both Timeout and ReadWriteTimeout by CreateWebRequest and again by the upload
		/// methods, so each call waits at most 30 seconds for a response and for each single read
		/// or write.
		/// </summary>
		public const int WebRequestTimeoutMilliseconds = 30000;
		public const int WebRequestLongTimeoutForUploadMilliseconds = 30000;
		public const int WebRequestLowTimeout = 20000;

		// Private members
		private string mFilePath;
		/// <summary>
		/// Set by Initialize; AddKeyVariable, AddSpecialKeyVariable and the notifyme request
		/// builders read these for every signature, so signed requests need Initialize to have run.
		/// </summary>
		private string mPartnerName;
		private string mSharedKey;

		/// <summary>
		/// One connection and one reusable command serve every query; each method rewrites
		/// CommandText and clears Parameters on this same object, which is why work outside
		/// Initialize wraps it in mDbLock.
		/// </summary>
		private SqliteConnection mConnection;
		private SqliteCommand mCmd;

		/// <summary>
		/// Held around each use of mCmd by the cache methods; Initialize and the three table setup
		/// methods use mCmd without taking it.
		/// </summary>
		private object mDbLock;

		/// <summary>
		/// Schema versions recorded in TableVersions; changing one makes the next Initialize drop
		/// and recreate that table, so its cached rows are lost.
		/// </summary>
		private const int MediaFilesTableVersion = 9;
		private const int NotificationsTableVersion = 1;
		/// <summary>
		/// Sent as the result field, the page size, when RequestLatestFromGroups asks for recent
		/// group media.
		/// </summary>
		private const int NotificationsPerPage = 50;
		private const int CommentsTableVersion = 1;

		/// <summary>
		/// Registers itself as the shared instance and creates the lock objects that the database
		/// and upload code depend on; the evolve counter starts at 1, so the first cache change
		/// moves it to 2.
		/// </summary>
		private DataManager()
		{
			DataManager.cInstance = this;
			this.mDbLock = new Object();
			this.mUploadThreadLock = new Object();
			this.mUploadProgressLock = new Object();

			this.mUploadThreadAliveId = 0;

			this.CachedMediaListEvolveId = 1;
		}

		/// <summary>
		/// Creates the instance on first read; later reads return the same object because the
		/// constructor stored itself in cInstance.
		/// </summary>
		public static DataManager Instance
		{
			get
			{
				return cInstance != null ? cInstance : new DataManager();
			}
		}

		/// <summary>
		/// Platform entry point that passes the matching partner name and shared key to Initialize
		/// and returns its result.
		/// </summary>
		public bool InitializeIOS(string dbFilePath)
		{
			return this.Initialize(
				dbFilePath,
				DataManager.PartnerName_IOS,
				DataManager.PartnerSharedKey_IOS);
		}

		public bool InitializeAndroid(string dbFilePath)
		{
			return this.Initialize(
				dbFilePath,
				DataManager.PartnerName_Android,
				DataManager.PartnerSharedKey_Android);
		}

		/// <summary>
		/// Must run before any other member: it points Prefs at a file beside the database (app.db
		/// gives app.db.prefs), clears any login, creates the SQLite file when missing and opens
		/// the shared connection and command. Each table setup then compares its stored version
		/// with the constant; with no TableVersions row ExecuteScalar gives null, Convert.ToInt32
		/// turns that into 0, and because every version constant is at least 1 the table is
		/// created. Any failure is logged and Initialize returns false.
		/// </summary>
		public bool Initialize(string dbFilePath, string partnerName, string sharedKey)
		{
			this.mFilePath = dbFilePath;
			this.mPartnerName = partnerName;
			this.mSharedKey = sharedKey;
			Prefs.FilePath = this.mFilePath + ".prefs";
			this.CurrentLogin = null;
			try
			{
				// Create database if not exist
				SqliteConnectionStringBuilder sb = new SqliteConnectionStringBuilder();
				sb.DataSource = this.mFilePath;

				// If the file still does not exist after CreateFile, the bare exception goes to
				// the catch below so the method returns false.
				if (!File.Exists(this.mFilePath))
				{
					SqliteConnection.CreateFile(this.mFilePath);
					if (!File.Exists(this.mFilePath))
					{
						throw new Exception();
					}
				}

				// Create tables, if not exist

				this.mConnection = new SqliteConnection(sb.ConnectionString);
				this.mCmd = this.mConnection.CreateCommand();
				this.mCmd.CommandType = System.Data.CommandType.Text;
				this.mConnection.Open();

				// TableVersions has to exist before the three table setup calls, since each of
				// them starts by reading its own row from it.
				this.mCmd.CommandText = "CREATE TABLE IF NOT EXISTS TableVersions (TableName TEXT PRIMARY KEY, Version INT)";
				this.mCmd.ExecuteNonQuery();

				this.InitializeMediaFilesTable();
				this.InitializeNotificationsTable();
				this.InitializeCommentsTable();

				return true;
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}
			return false;
		}

		/// <summary>
		/// Raised only from UploadMediaFileFromUrl with a whole percentage from 0 to 100; handlers
		/// run on the uploading thread while mUploadProgressLock is held.
		/// </summary>
		public event Action<int> MediaFileUploadProgress;

		/// <summary>
		/// Set by RequestLogin on success and cleared by Initialize or a failed login. Most request
		/// and cache methods read UserId, Token or TokenSecret from it, several while building
		/// their fields before their try block, so they need a completed login first.
		/// </summary>
		public LoginData CurrentLogin
		{
			get;
			set;
		}

		/// <summary>
		/// Does nothing here; every diagnostic in the class, including HandleException, is routed
		/// through it.
		/// </summary>
		public virtual void DebugMessage(string msg)
		{
		}

		/// <summary>
		/// Exceptions caught throughout the class end up here and are only logged; the callers then
		/// report failure as false, null or an error text.
		/// </summary>
		void HandleException(Exception ex)
		{
			DebugMessage("DataManager exception: " + ex.Message + " - " + ex.StackTrace);
		}

		/// <summary>
		/// Builds a request with gzip and deflate decoding, keep-alive and the 30 second timeouts.
		/// A non-empty content string is UTF-8 encoded and written to the request stream at once,
		/// with ContentLength set to its byte count, so the returned request is ready for
		/// GetResponse; the multipart methods pass null so they can write the body themselves.
		/// </summary>
		HttpWebRequest CreateWebRequest(string requestUri, string method, string contentType, string content)
		{

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUri);
			request.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
			request.Timeout = DataManager.WebRequestTimeoutMilliseconds;
			request.ReadWriteTimeout = DataManager.WebRequestTimeoutMilliseconds;
			request.Method = method;
			request.ContentType = contentType;
			request.KeepAlive = true;
			if (!string.IsNullOrEmpty(content))
			{
				//Encode Parameters
				byte[] formData = UTF8Encoding.UTF8.GetBytes(content);
				request.ContentLength = formData.Length;

				using (Stream post = request.GetRequestStream())
				{
					post.Write(formData, 0, formData.Length);
					post.Close();
				}


			}

			return request;
		}

		/// <summary>
		/// Login variant of signing: the fields are signed as in AddKeyVariable but under the name
		/// shared_key, which is then taken out again. The remaining fields are serialized to JSON
		/// and Base64-encoded, and only two form fields go out, key holding the signature and
		/// postdata holding the encoded JSON. SortedDictionary enumerates by key, so the JSON lists
		/// fields in the same order in which they were hashed.
		/// </summary>
		HttpWebRequest CreateSpecialWebRequest(string requestUri, SortedDictionary<string, string> variables)
		{
			if (!variables.ContainsKey("shared_key"))
			{
				this.AddSpecialKeyVariable(variables, false);
			}

			string shared_key = string.Empty;
			variables.TryGetValue("shared_key", out shared_key);
			variables.Remove("shared_key");
			string postdata = JsonConvert.SerializeObject(variables);
			// A new dictionary replaces the local reference so only key and postdata are encoded;
			// the caller's dictionary keeps mode, partner and timestamp but no longer holds
			// shared_key.
			variables = new SortedDictionary<string, string>();
			variables.Add("key", shared_key);
			variables.Add("postdata", EncodeToBase64(postdata));
			List<string> variableString = new List<string>();
			foreach (KeyValuePair<string, string> kvp in variables)
			{
				// Values are URL-encoded; names are written as they are.
				variableString.Add(kvp.Key + "=" + WebUtility.UrlEncode(kvp.Value));
			}

			string content = String.Join("&", variableString);

			return this.CreateWebRequest(
				requestUri,
				"POST",
				"application/x-www-form-urlencoded",
				content);
		}

		/// <summary>
		/// Adds mode, partner and timestamp when the caller has not supplied them, hashes the
		/// concatenated values plus the shared key and stores the lowercase hex digest under
		/// shared_key. Only CreateSpecialWebRequest calls it, and only when shared_key is not
		/// already present.
		/// </summary>
		void AddSpecialKeyVariable(SortedDictionary<string, string> variables, bool morethanone)
		{
			if (!variables.ContainsKey("mode"))
			{
				variables.Add("mode", "json");
			}
			if (!variables.ContainsKey("partner"))
			{
				variables.Add("partner", this.mPartnerName);
			}

			if (!variables.ContainsKey("timestamp"))
			{
				// Whole seconds since the Unix epoch taken from UTC time; it is an ordinary field,
				// so it is part of the hashed string, and a caller-supplied timestamp is kept as
				// is.
				int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
				variables.Add("timestamp", unixTimeStamp.ToString());
			}
			using (MD5CryptoServiceProvider md5 =
					          new MD5CryptoServiceProvider())
			{

				// Values are joined in key order with nothing between them; BitConverter writes
				// the 16 MD5 bytes as dash-separated hex, and removing the dashes and lowering the
				// case leaves 32 lowercase hex characters.
				string fullStringBeforeMD5 = String.Join(String.Empty, variables.Values) + this.mSharedKey;
				string shared_key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
                )
				))
                .Replace("-", String.Empty)
                .ToLower();

				variables.Add("shared_key", shared_key);
			}
		}

		/// <summary>
		/// Standard form request: signs the fields with AddKeyVariable unless a key is already
		/// present, which the notifyme methods supply themselves, then joins name=URL-encoded-value
		/// pairs with &amp; and posts them. Everything goes out in key order, so uid=7 and title=a
		/// b are sent as key=…&amp;mode=json&amp;partner=…&amp;timestamp=…&amp;title=a+b&amp;uid=7.
		/// </summary>
		HttpWebRequest CreateWebRequest(string requestUri, SortedDictionary<string, string> variables)
		{
			if (!variables.ContainsKey("key"))
			{
				this.AddKeyVariable(variables, false);
			}

			List<string> variableString = new List<string>();
			foreach (KeyValuePair<string, string> kvp in variables)
			{
				variableString.Add(kvp.Key + "=" + WebUtility.UrlEncode(kvp.Value));
			}


			string content = String.Join("&", variableString);

			return this.CreateWebRequest(
				requestUri,
				"POST",
				"application/x-www-form-urlencoded",
				content);
		}

		/// <summary>
		/// Same signing as AddSpecialKeyVariable except the digest is stored under key. Fields
		/// added after this call are outside the hash, which is the case for the val and text
		/// fields of RequestErrorLog and the text field of RequestCreateComment and
		/// RequestUpdateComment.
		/// </summary>
		void AddKeyVariable(SortedDictionary<string, string> variables, bool morethanone)
		{
			if (!variables.ContainsKey("mode"))
			{
				variables.Add("mode", "json");
			}
			if (!variables.ContainsKey("partner"))
			{
				variables.Add("partner", this.mPartnerName);
			}

			if (!variables.ContainsKey("timestamp"))
			{
				int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
				variables.Add("timestamp", unixTimeStamp.ToString());
			}
			using (MD5CryptoServiceProvider md5 =
					          new MD5CryptoServiceProvider())
			{

				// Example: mode=json, partner=p, timestamp=100 and uid=7 are read in key order,
				// giving jsonp1007 followed by the shared key; key itself is added afterwards, so
				// it never feeds its own hash.
				string fullStringBeforeMD5 = String.Join(String.Empty, variables.Values) + this.mSharedKey;
				string key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
                )
				))
                .Replace("-", String.Empty)
                .ToLower();

				variables.Add("key", key);
			}
		}

		/// <summary>
		/// Streams a local file as multipart/form-data to an upload endpoint and returns the upload
		/// URL the server reports. Each signed field (method, user_id and the signing fields)
		/// becomes one form part, the file follows as the mediaupload part, and a closing boundary
		/// ends the body. abortFlag is read by reference on every chunk, so another thread that
		/// sets it stops the copy. Any exception gives Success false with null Data.
		/// </summary>
		public Response<string> UploadMediaFileFromUrl(string filePath, ref bool abortFlag)
		{
			Response<string> uploadResult = new Response<string>();
			// Keeps the text after the last slash: /a/b/clip.mp4 gives clip.mp4, and a path with
			// no slash is kept whole because LastIndexOf returns -1.
			string filename = filePath.Substring(filePath.LastIndexOf("/") + 1);
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("method", "upload");
			variables.Add("user_id", this.CurrentLogin.UserId.ToString());
			// Signing happens before the body is built because the form parts are written straight
			// from this dictionary as it stands.
			this.AddKeyVariable(variables, false);
			try
			{
				// The boundary ends with the current tick count in hex so it differs between
				// requests; every part starts with CRLF, two dashes and this boundary.
				string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
				byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

				string uploadUrl = "http://www.videoportal.example/api/animoto/";
				// Null content means CreateWebRequest writes no body, leaving the request stream
				// free for the multipart writing below.
				HttpWebRequest request = this.CreateWebRequest(uploadUrl,
											  "POST",
											  "multipart/form-data; boundary=" + boundary,
											  null);

				request.Timeout = DataManager.WebRequestTimeoutMilliseconds;
				request.ReadWriteTimeout = DataManager.WebRequestTimeoutMilliseconds;

				if (request != null && !abortFlag)
				{
					// With buffering off the body goes straight to the network, so ContentLength
					// has to be known before GetRequestStream; that is why the head and tail are
					// assembled in memory and measured first.
					request.AllowWriteStreamBuffering = false;

					using FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
					MemoryStream headStream = new MemoryStream();
					foreach (KeyValuePair<string, string> kvp in variables)
					{
						headStream.Write(boundarybytes, 0, boundarybytes.Length);
						string header = string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}",
																kvp.Key, kvp.Value);
						byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
						headStream.Write(headerbytes, 0, headerbytes.Length);
					}
					if (fileStream != null)
					{
						headStream.Write(boundarybytes, 0, boundarybytes.Length);
						string header = string.Format("Content-Disposition: form-data; name=\"mediaupload\"; filename=\"{0}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
						                              filename);
						byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
						headStream.Write(headerbytes, 0, headerbytes.Length);
					}

					MemoryStream tailStream = new MemoryStream();
					byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
					tailStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);

					long fileStreamLength = (fileStream != null ? fileStream.Length : 0);
					// Total length is the field parts plus the closing boundary plus the file
					// size; a 1000 byte head, a 50 byte tail and a 64 KiB file give 1000 + 50 +
					// 65536 = 66586 bytes.
					request.ContentLength = headStream.Length + tailStream.Length + fileStreamLength;

					using Stream rs = request.GetRequestStream();

					// GetBuffer returns the MemoryStream's whole internal array, which can be
					// longer than the data written, so only Length bytes are sent.
					rs.Write(headStream.GetBuffer(), 0, (int)headStream.Length);

					if (fileStream != null)
					{
						// The file is copied in 16 KiB chunks; a zero-length file never enters the
						// loop, so the progress division below never runs with a length of 0.
						byte[] buffer = new Byte[16 * 1024];
						long bytesSent = 0;
						int bytesRead = 0;

						while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							if (abortFlag)
							{
								break;
							}
							bytesSent += bytesRead;
							rs.Write(buffer, 0, bytesRead);
							lock (this.mUploadProgressLock)
							{
								// Fraction of the file sent so far: a 64 KiB file reports 0.25
								// after the first 16 KiB chunk, and the event then receives 25.
								this.mUploadCurrentProgressValue = (float)((double)bytesSent / fileStreamLength);
								if (this.MediaFileUploadProgress != null)
								{
									this.MediaFileUploadProgress((int)(this.mUploadCurrentProgressValue * 100));
								}
							}
						}
						fileStream.Close();
					}

					// On abort the closing boundary is not written and no response is read; the
					// result carries the fixed aborted message.
					if (abortFlag)
					{
						rs.Close();

						uploadResult.Data = null;
						uploadResult.Success = false;
						uploadResult.Message = "Upload aborted!";
					}
					else
					{

						rs.Write(tailStream.GetBuffer(), 0, (int)tailStream.Length);
						rs.Close();

						using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
						{
							if (response.StatusCode == HttpStatusCode.OK)
							{
								using (StreamReader reader = new StreamReader(response.GetResponseStream()))
								{
									string responseJson = reader.ReadToEnd();
									Console.WriteLine("UploadMediaFileFromUrl response: {0}", responseJson);

									// The body is deserialized with Newtonsoft into the upload
									// result type and its Result.UploadUrl becomes Data; the raw
									// JSON is also written to the console.
									var jsonResult = JsonConvert.DeserializeObject<AnimotoVisualUploadResult>(responseJson);

									uploadResult.Data = jsonResult.Result.UploadUrl;
									uploadResult.Success = true;
								}
							}
							else
							{
								// A non-OK status fails with Data null and no message, unlike the
								// abort path, which sets one.
								uploadResult.Data = null;
								uploadResult.Success = false;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				uploadResult.Data = null;
				uploadResult.Success = false;
			}

			return uploadResult;
		}

		/// <summary>
		/// Parses a comma-separated list such as 3,5,8 into [3, 5, 8]; null or empty input gives
		/// null, and a non-numeric piece makes int.Parse throw to the caller.
		/// </summary>
		static int[] StringToIntArray(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			return Array.ConvertAll<string, int>(value.Split(','), int.Parse);
		}

		/// <summary>
		/// Inverse of StringToIntArray: [3, 5, 8] becomes 3,5,8 for the ChannelIds column.
		/// </summary>
		string IntArrayToString(int[] values)
		{
			return string.Join<int>(",", values);
		}

		/// <summary>
		/// UTF-8 bytes to Base64; for example hi becomes aGk=.
		/// </summary>
		static string EncodeToBase64(string input)
		{
			var bytes = System.Text.Encoding.UTF8.GetBytes(input);
			return System.Convert.ToBase64String(bytes);
		}


		/// <summary>
		/// Reverses EncodeToBase64; input that is not valid Base64 is logged and yields an empty
		/// string instead of an exception.
		/// </summary>
		static string DecodeFromBase64(string input)
		{
			var result = string.Empty;
			try
			{
				result = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(input));
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message + " - " + ex.StackTrace);
			}
			return result;
		}

		/// <summary>
		/// Unsigned GET to the checkservice endpoint. On an OK object reply Error becomes false,
		/// IsWorking is true only when unic_status equals online, and both app version strings are
		/// copied. An exception sets Error true and IsWorking false; a reply that is not an object
		/// leaves the fields as the new CheckService had them.
		/// </summary>
		public CheckService RequestCheckService()
		{
			CheckService checkService = new CheckService();

			try
			{
				string uri = DataManager.WebServiceBaseUrl + "checkservice";

				// Built with WebRequest.Create rather than CreateWebRequest, so it has no body and
				// no decompression setting, and the method stays the default GET.
				HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
				request.Timeout = DataManager.WebRequestTimeoutMilliseconds;
				request.ReadWriteTimeout = DataManager.WebRequestTimeoutMilliseconds;

				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage("RequestCheckService - " + jsonResult.ToString());
								if (jsonResult != null && jsonResult.JsonType == Json.JsonType.Object)
								{
									// Check whether we have an error or not
									checkService.Error = false;

									if ((string)jsonResult["unic_status"] == "online")
									{
										checkService.IsWorking = true;
									}
									else
									{
										checkService.IsWorking = false;
									}

									checkService.AppiOSVersion = (string)jsonResult["app_ios_version"];

									checkService.AppAndroidVersion = (string)jsonResult["app_android_version"];
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				checkService.Error = true;
				checkService.IsWorking = false;
			}

			return checkService;
		}

		/// <summary>
		/// Posts the exception's message as val and its Newtonsoft JSON as text to errorlog.
		/// PreserveReferencesHandling.Objects gives each object an id and writes later references
		/// to it as $ref, so an object reached twice is not serialized twice. The reply is read but
		/// not inspected: the result is false only when an exception is caught.
		/// </summary>
		public bool RequestErrorLog(ExceptionLog exception)
		{
			bool finalResult = true;
			try
			{
				SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

				this.AddKeyVariable(variables, false);
				variables.Add("val", exception.Message);
				String exceptionJson = JsonConvert.SerializeObject(exception, Formatting.Indented, new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects });
				variables.Add("text", exceptionJson);

				HttpWebRequest request = this.CreateWebRequest(
					DataManager.WebServiceBaseUrl + "errorlog/",
					variables);

				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				finalResult = false;
			}

			return finalResult;
		}

		/// <summary>
		/// Same request with the plain message in both val and text; here the fields are built
		/// before the try block, so only the network part is guarded.
		/// </summary>
		public bool RequestErrorLog(string message)
		{
			bool finalResult = true;

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			this.AddKeyVariable(variables, false);
			variables.Add("val", message);
			variables.Add("text", message);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					DataManager.WebServiceBaseUrl + "errorlog/",
					variables);

				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				finalResult = false;
			}

			return finalResult;
		}

		/// <summary>
		/// Posts username, password and an empty device token through CreateSpecialWebRequest and
		/// parses the reply with ParseLoginData. When an exception is caught, the LoginData built
		/// so far is returned carrying the localized login error text, and CurrentLogin is cleared.
		/// </summary>
		public LoginData RequestLogin(string username, string password, bool startUploadThreadAfterLogin)
		{
			LoginData loginData = new LoginData();

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("username", username);
			variables.Add("password", password);
			string deviceToken = string.Empty;

			variables.Add("device_token", deviceToken);

			this.DebugMessage("device token - " + deviceToken);

			try
			{
				HttpWebRequest request = this.CreateSpecialWebRequest(
					WebServiceBaseUrl + "login/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage("RequestLogin - response received");
								if (jsonResult != null && jsonResult.JsonType == Json.JsonType.Object)
								{
									loginData = this.ParseLoginData((Json.JsonObject)jsonResult);
								}
							}
						}
					}
				}
				// A reply that produced no user id, including a non-OK status or a non-object
				// reply, counts as a failed login: the method returns null and clears
				// CurrentLogin; otherwise the parsed data becomes CurrentLogin.
				if (loginData.UserId == 0)
				{
					loginData = null;
					this.CurrentLogin = null;
				}
				else
				{
					this.CurrentLogin = loginData;
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				loginData.Error = Melrotia.Localization.TextManager.Current.Get("BelteLor.App.Dialog", "MessageLoginError");
				this.CurrentLogin = null;
			}

			// The upload worker starts whenever a LoginData object is being returned and the flag
			// is set, which includes the exception path above.
			if (loginData != null && startUploadThreadAfterLogin)
			{
				this.StartUploadThread();
			}

			return loginData;
		}

		/// <summary>
		/// Builds LoginData from the login reply. user_data supplies the user id, names, email,
		/// login level and the token pair that later requests send; channel_list is an object whose
		/// keys are category ids and whose values are names, so the key 12 with value Maths becomes
		/// a category with Id 12 and Name Maths. A failing read in these two parts throws to
		/// RequestLogin's catch.
		/// </summary>
		LoginData ParseLoginData(Json.JsonObject root)
		{
			LoginData loginData = new LoginData();

			this.DebugMessage("ParseLoginData");

	
			var errors = root["errors"];
			if (errors != null)
			{
			}

			// Each channel_list key must parse as an integer; a non-numeric key makes int.Parse
			// throw.
			if (root.ContainsKey("user_data"))
			{
				
				var userData = root["user_data"];
				if (userData != null)
				{
					loginData = new LoginData();
					loginData.UserId = (int)userData["UID"];
					loginData.Email = (string)userData["EMAIL"];
					loginData.Username = (string)userData["USERNAME"];
					loginData.EmailVerified = (string)userData["EMAILVERIFIED"];
					loginData.UniLogin = (string)userData["UNILOGIN"];
					loginData.UniInstitution = (string)userData["UNINSTITUTION"];
					loginData.UniLoginLevel = (int)userData["UNILOGIN_LEVEL"];
					loginData.Token = (string)userData["TOKEN"];
					loginData.TokenSecret = (string)userData["TOKEN_SECRET"];
				}
			}

			if (root.ContainsKey("channel_list"))
			{
				var channelList = root["channel_list"];
				if (channelList != null)
				{
					loginData.CategoryList = new List<CategoryData>();
					foreach (var channel in (Json.JsonObject)channelList)
					{
						CategoryData category = new CategoryData();
						category.Id = int.Parse(channel.Key);
						category.Name = (string)channel.Value;
						loginData.CategoryList.Add(category);
					}
				}
			}

			// unidata is optional: any failure inside this block is ignored, keeping whichever of
			// its fields were already set before the failing one.
			try
			{
				if (root.ContainsKey("unidata"))
				{
					var unidata = root["unidata"];
					if (unidata != null)
					{
						loginData.Name = (string)unidata["Navn"];
						loginData.FirstName = (string)unidata["Fornavn"];
						loginData.LastName = (string)unidata["Efternavn"];
						loginData.SkolekomName = (string)unidata["SkolekomNavn"];
						loginData.Function = (string)unidata["Funktionsmarkering"];
						loginData.Birthday = (string)unidata["Foedselsdag"];
					}
				}
			}
			catch {}

			return loginData;
		}

		#region Media methods

		/// <summary>
		/// Drops and recreates MediaFiles whenever the stored version differs from
		/// MediaFilesTableVersion, then records the new version; a missing row reads as 0 and
		/// therefore always triggers the create.
		/// </summary>
		void InitializeMediaFilesTable()
		{
			this.mCmd.CommandText = "SELECT Version FROM TableVersions WHERE TableName='MediaFiles'";
			if (Convert.ToInt32(this.mCmd.ExecuteScalar()) != MediaFilesTableVersion)
			{
				this.mCmd.CommandText = "DROP TABLE IF EXISTS MediaFiles";
				this.mCmd.ExecuteNonQuery();
				this.mCmd.CommandText = "CREATE TABLE IF NOT EXISTS MediaFiles (MediaId INTEGER PRIMARY KEY, OwnerUserId INTEGER, OwnerFullName TEXT, OwnerBeltelorUrl, Title TEXT, Description TEXT, Keywords TEXT, CategoryId INTEGER, CategoryName TEXT, ChannelIds TEXT, MediaType INTEGER, LicenseType INTEGER, IsPublic BOOLEAN, AddTime REAL, NumberOfViews INTEGER, MediaState INTEGER, Duration REAL, Filename TEXT, DownloadUrl TEXT, ThumbnailUrl TEXT, ImageUrl TEXT, VideoUrl TEXT)";
				this.mCmd.ExecuteNonQuery();
				// INSERT OR REPLACE keeps one row per table name, because TableName is the primary
				// key.
				this.mCmd.CommandText = "INSERT OR REPLACE INTO TableVersions (TableName,Version) VALUES ('MediaFiles',@version)";
				this.mCmd.Parameters.Clear();
				this.mCmd.Parameters.AddWithValue("@version", MediaFilesTableVersion);
				this.mCmd.ExecuteNonQuery();
				this.DebugMessage("DataManager: Created MediaFiles table");
			}
		}

		/// <summary>
		/// Reads the logged-in user's cached media rows. With onlyPendingUploads only the two
		/// pending-upload states are returned; otherwise every state whose numeric value is at most
		/// OfflinePendingMovieCutUpload. Returns null both when nothing matches and when the query
		/// fails, never an empty list.
		/// </summary>
		public List<MediaFileData> GetOfflineMediaFileList(MediaSortOrder sortOrder, bool onlyPendingUploads, int limit = 0)
		{
			List<MediaFileData> mediaFileList = new List<MediaFileData>();

			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.Parameters.Clear();

					this.mCmd.CommandText = "SELECT MediaId,OwnerUserId,OwnerFullName,OwnerBeltelorUrl,Title,Description,Keywords,CategoryId,CategoryName,ChannelIds,MediaType,LicenseType,IsPublic,AddTime,NumberOfViews,MediaState,Duration,Filename,DownloadUrl,ThumbnailUrl,ImageUrl,VideoUrl FROM MediaFiles";
					this.mCmd.CommandText += " WHERE OwnerUserId=@userid";
					this.mCmd.Parameters.AddWithValue("@userid", this.CurrentLogin.UserId);
					if (onlyPendingUploads)
					{
						this.mCmd.CommandText += " AND (MediaState=" + (int)MediaState.OfflinePendingBelteLorUpload
							+ " OR MediaState=" + (int)MediaState.OfflinePendingMovieCutUpload + ")";
					}
					else
					{
						// The comparison depends on the MediaState numbering: only states numbered
						// at or below OfflinePendingMovieCutUpload are selected.
						this.mCmd.CommandText += " AND MediaState<=" + (int)MediaState.OfflinePendingMovieCutUpload;
					}

					// Only ByName adds an ORDER BY, on Title descending; any other order leaves
					// row order to SQLite.
					switch (sortOrder)
					{
						case MediaSortOrder.ByName:
							this.mCmd.CommandText += " ORDER BY Title DESC";
							break;
					}

					// A limit of 0 or below adds no LIMIT clause; the upload worker passes 1 to
					// get a single pending row.
					if (limit > 0)
					{
						this.mCmd.CommandText += " LIMIT @limit";
						this.mCmd.Parameters.AddWithValue("@limit", limit);
					}

					using (SqliteDataReader sReader = this.mCmd.ExecuteReader())
					{
						while (sReader.Read())
						{
							MediaFileData data = new MediaFileData();

							// Column indexes follow the SELECT list exactly, so a new column needs
							// both the SELECT and these indexes updated. Text columns read NULL as
							// an empty string, and the empty ChannelIds string written for a
							// record with no channels reads back as null through StringToIntArray.
							data.MediaId = sReader.GetInt32(0);
							data.OwnerUserId = sReader.GetInt32(1);
							data.OwnerFullName = sReader.IsDBNull(2) ? string.Empty : sReader.GetString(2);
							data.OwnerBeltelorUrl = sReader.IsDBNull(3) ? string.Empty : sReader.GetString(3);
							data.Title = sReader.IsDBNull(4) ? string.Empty : sReader.GetString(4);
							data.Description = sReader.IsDBNull(5) ? string.Empty : sReader.GetString(5);
							data.Keywords = sReader.IsDBNull(6) ? string.Empty : sReader.GetString(6);
							data.CategoryId = sReader.GetInt32(7);
							data.CategoryName = sReader.IsDBNull(8) ? string.Empty : sReader.GetString(8);
							data.ChannelIds = sReader.IsDBNull(9) ? null : DataManager.StringToIntArray(sReader.GetString(9));
							data.MediaType = (MediaType)sReader.GetInt32(10);
							data.LicenseType = (LicenseType)sReader.GetInt32(11);
							data.IsPublic = sReader.GetBoolean(12);
							data.AddTime = sReader.GetDateTime(13);
							data.NumberOfViews = sReader.GetInt32(14);
							data.MediaState = (MediaState)sReader.GetInt32(15);
							data.DurationInSeconds = sReader.GetDouble(16);
							data.Filename = sReader.IsDBNull(17) ? string.Empty : sReader.GetString(17);
							data.DownloadUrl = sReader.IsDBNull(18) ? string.Empty : sReader.GetString(18);
							data.ThumbnailUrl = sReader.IsDBNull(19) ? string.Empty : sReader.GetString(19);
							data.ImageUrl = sReader.IsDBNull(20) ? string.Empty : sReader.GetString(20);
							data.VideoUrl = sReader.IsDBNull(21) ? string.Empty : sReader.GetString(21);

							mediaFileList.Add(data);
						}
					}

					if (mediaFileList.Count == 0)
					{
						mediaFileList = null;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
					mediaFileList = null;
				}
			}

			return mediaFileList;
		}

		/// <summary>
		/// Stores a locally created media record under a new id, fills missing owner and category
		/// name from the current login, and flags the upload worker when the record is pending
		/// upload. The id is one below the smallest cached MediaId, forced to -1 when that is not
		/// negative: smallest -3 gives -4, smallest 120 gives 119 and so -1, and an empty table
		/// gives null, read as 0, and so -1. New offline ids are therefore negative and below every
		/// cached id.
		/// </summary>
		public bool AddNewOfflineMediaFile(MediaFileData mediaData)
		{
			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.CommandText = "SELECT MediaId FROM MediaFiles ORDER BY MediaId ASC LIMIT 1";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@userid", this.CurrentLogin.UserId);
					mediaData.MediaId = Convert.ToInt32(this.mCmd.ExecuteScalar()) - 1;
					if (mediaData.MediaId >= 0)
					{
						mediaData.MediaId = -1;
					}
				}
				catch (Exception)
				{
					mediaData.MediaId = -1;
				}
			}
			// An OwnerUserId of 0 or below means the caller left it unset, so the current user and
			// their name become the owner.
			if (mediaData.OwnerUserId <= 0)
			{
				mediaData.OwnerUserId = this.CurrentLogin.UserId;
				mediaData.OwnerFullName = this.CurrentLogin.Name;
			}
			// The category name is looked up by id in the login's category list; with no match it
			// stays empty.
			if (string.IsNullOrEmpty(mediaData.CategoryName) && this.CurrentLogin.CategoryList != null)
			{
				foreach (var category in this.CurrentLogin.CategoryList)
				{
					if (category.Id == mediaData.CategoryId)
					{
						mediaData.CategoryName = category.Name;
						break;
					}
				}
			}

			this.StoreMediaFileToCache(mediaData);

			// Setting the more flag lets the worker pick the record up on its next one-second
			// check.
			if (mediaData.MediaState == MediaState.OfflinePendingBelteLorUpload
					|| mediaData.MediaState == MediaState.OfflinePendingMovieCutUpload)
			{
				this.mUploadThreadMoreFlag = true;
			}

			return true;
		}

		/// <summary>
		/// Without search text the user's category media are listed via list/category/; with text
		/// everything is searched via search/ with searchon=all. Paging, sorting and parsing happen
		/// in RequestMediaFileList either way.
		/// </summary>
		public List<MediaFileData> RequestGlobalMediaFileList(string searchText, int pageNumber, int resultsPerPage, MediaSortOrder order, out int totalPages)
		{
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			if (string.IsNullOrEmpty(searchText))
			{
				variables.Add("uid", this.CurrentLogin.UserId.ToString());
				return this.RequestMediaFileList("list/category/", variables, pageNumber, resultsPerPage, order, MediaListType.All, out totalPages);
			}

			variables.Add("search", searchText);
			variables.Add("searchon", "all");
			return this.RequestMediaFileList("search/", variables, pageNumber, resultsPerPage, order, MediaListType.All, out totalPages);
		}

		/// <summary>
		/// Lists one user's media filtered by mediaListType; with search text it uses search/ with
		/// searchon=mymedia and always passes All, so the filter is ignored for searches.
		/// </summary>
		public List<MediaFileData> RequestMediaFileListByUser(int userId, string searchText, int pageNumber, int resultsPerPage, MediaSortOrder order, MediaListType mediaListType, out int totalPages)
		{
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", userId.ToString());

			if (string.IsNullOrEmpty(searchText))
			{
				return this.RequestMediaFileList("user/media/", variables, pageNumber, resultsPerPage, order, mediaListType, out totalPages);
			}

			variables.Add("search", searchText);
			variables.Add("searchon", "mymedia");
			return this.RequestMediaFileList("search/", variables, pageNumber, resultsPerPage, order, MediaListType.All, out totalPages);
		}

		/// <summary>
		/// Fetches one page of a channel's media together with its member list from list/group. A
		/// page below 1 throws before the try block and reaches the caller. When an exception is
		/// caught the result still holds whatever members and media were parsed before the failure,
		/// and totalPages stays 0 unless the reply already set it.
		/// </summary>
		public MediaFileResultByChannel RequestMediaFileListByChannel(int channelId, int userID, int pageNumber, int resultsPerPage, MediaSortOrder order, MediaListType mediaListType, out int totalPages)
		{
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("gid", channelId.ToString());

			if (pageNumber < 1)
			{
				throw new Exception("RequestMediaFileListByChannel: Page numbers start at 1!");
			}
			totalPages = 0;

			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("page", pageNumber.ToString());
			variables.Add("result", resultsPerPage.ToString());

			// user_id is sent only for a positive userID; 0 or below leaves the field out.
			if (userID > 0) {
				variables.Add("user_id", userID.ToString());
			}

			// ByAddTime sends order=groupadd here, whereas RequestMediaFileList sends addtime; any
			// other order sends no order or sort field.
			switch (order)
			{
				case MediaSortOrder.ByName:
					variables.Add("order", "name");
					variables.Add("sort", "asc");
					break;
				case MediaSortOrder.ByAddTime:
					variables.Add("order", "groupadd");
					variables.Add("sort", "desc");
					break;
			}

			// All adds no filter; ImageAndVideo sends both type names in one comma-separated
			// value.
			switch (mediaListType)
			{
				case MediaListType.All:
					break;
				case MediaListType.Audio:
					variables.Add("filter", "audio");
					break;
				case MediaListType.File:
					variables.Add("filter", "file");
					break;
				case MediaListType.Image:
					variables.Add("filter", "image");
					break;
				case MediaListType.Video:
					variables.Add("filter", "video");
					break;
				case MediaListType.ImageAndVideo:
					variables.Add("filter", "image, video");
					break;
			}

			this.AddKeyVariable(variables, false);
			MediaFileResultByChannel channelResult = new MediaFileResultByChannel();
			channelResult.Result = new MediaFilesResult{

			};

			List<Member> members = new List<Member>();
			List<MediaFileData> list = new List<MediaFileData>();
			try
			{
				// The rand query value gives calls different URLs; because the seed is the current
				// second, two calls within the same second get the same value.
				Random rand = new Random(DateTime.Now.Second);
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/list/group?rand=" + rand.Next(1, int.MaxValue),
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage("RequestMediaFileListByChannel - " + jsonResult.ToString());

								if (jsonResult.ContainsKey("members")) {
									var membersJsonValue = jsonResult["members"];
									Console.WriteLine("membersJsonValue: {0}",membersJsonValue.ToString());
									// Members are deserialized with Newtonsoft from the member
									// JSON text and sorted by FirstName; without a members entry
									// the list stays empty.
									members = JsonConvert.DeserializeObject<List<Member>>(membersJsonValue.ToString());

									// sort the list so it starts with name
									members = members.OrderBy(member => member.FirstName).ToList();
								}

								if (jsonResult.ContainsKey("usermedia"))
								{
									var userMediaJsonValue = jsonResult["usermedia"];
									if (userMediaJsonValue != null
										&& userMediaJsonValue.ContainsKey("data"))
									{
										// total_pages is read only when usermedia has a data
										// entry, and it fills both the out parameter and the
										// result.
										totalPages = (int)userMediaJsonValue["total_pages"];
										channelResult.Result.TotalPages = totalPages;

										var dataValue = userMediaJsonValue["data"];
										if (dataValue != null
											&& dataValue.JsonType == Json.JsonType.Array)
										{
											foreach (var jentry in (Json.JsonArray)dataValue)
											{
												var mediafile = this.ParseMediaFileData((Json.JsonObject)jentry);
												list.Add(mediafile);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}

			channelResult.Members = members;

			channelResult.Result.MediaFiles = list;

			return channelResult;
		}

		/// <summary>
		/// Shared by the list methods: adds token, paging, order and filter fields to the
		/// dictionary it receives, signs it and posts it to the base URL plus url. The items may be
		/// under usermedia or, for searches, under searchresult; each goes through
		/// ParseMediaFileData, which also caches it. Returns an empty list when the reply has no
		/// items and null when an exception is caught; a page below 1 throws to the caller.
		/// </summary>
		List<MediaFileData> RequestMediaFileList(string url, SortedDictionary<string, string> variables, int pageNumber, int resultsPerPage, MediaSortOrder order, MediaListType mediaListType, out int totalPages)
		{
			if (pageNumber < 1)
			{
				throw new Exception("RequestMediaFileListByUser: Page numbers start at 1!");
			}
			totalPages = 0;

			// SortedDictionary.Add throws on a key that is already present, so each call needs a
			// fresh dictionary without token, page, order, filter or the signing fields.
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("page", pageNumber.ToString());
			variables.Add("result", resultsPerPage.ToString());

			switch (order)
			{
				case MediaSortOrder.ByName:
					variables.Add("order", "name");
					variables.Add("sort", "asc");
					break;
				case MediaSortOrder.ByAddTime:
					variables.Add("order", "addtime");
					variables.Add("sort", "desc");
					break;
			}

			switch (mediaListType)
			{
				case MediaListType.All:
					break;
				case MediaListType.Audio:
					variables.Add("filter", "audio");
					break;
				case MediaListType.File:
					variables.Add("filter", "file");
					break;
				case MediaListType.Image:
					variables.Add("filter", "image");
					break;
				case MediaListType.Video:
					variables.Add("filter", "video");
					break;
				case MediaListType.ImageAndVideo:
					variables.Add("filter", "image, video");
					break;
			}

			this.AddKeyVariable(variables, false);

			List<MediaFileData> list = new List<MediaFileData>();
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					WebServiceBaseUrl + url,
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								// The body is read into a string first so it can be logged in full
								// before it is parsed.
								var resultString = reader.ReadToEnd();
								this.DebugMessage("RequestMediaFileList - " + resultString);

								var jsonResult = Json.JsonValue.Parse(resultString);
								if (jsonResult != null && jsonResult.JsonType == Json.JsonType.Object)
								{
									if (jsonResult.ContainsKey("usermedia"))
									{
										var userMediaJsonValue = jsonResult["usermedia"];
										if (userMediaJsonValue != null
											&& userMediaJsonValue.ContainsKey("data"))
										{
											totalPages = (int)userMediaJsonValue["total_pages"];

											var dataValue = userMediaJsonValue["data"];
											if (dataValue != null
												&& dataValue.JsonType == Json.JsonType.Array)
											{
												foreach (var jentry in (Json.JsonArray)dataValue)
												{
													var mediafile = this.ParseMediaFileData((Json.JsonObject)jentry);
													list.Add(mediafile);
												}
											}
										}
									}
									else if (jsonResult.ContainsKey("searchresult"))
									{
										var userMediaJsonValue = jsonResult["searchresult"];
										if (userMediaJsonValue != null
											&& userMediaJsonValue.ContainsKey("data"))
										{
											totalPages = (int)userMediaJsonValue["total_pages"];

											var dataValue = userMediaJsonValue["data"];
											if (dataValue != null
												&& dataValue.JsonType == Json.JsonType.Array)
											{
												foreach (var jentry in (Json.JsonArray)dataValue)
												{
													var mediafile = this.ParseMediaFileData((Json.JsonObject)jentry);
													list.Add(mediafile);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				list = null;
			}

			return list;
		}

		/// <summary>
		/// Maps one JSON media entry to MediaFileData and writes it to the cache, so every server
		/// listing also refreshes the cached rows. Entries such as VID, UID, title, mediatype,
		/// creative_common and duration are read directly and a failing read there throws to the
		/// caller; optional entries go through TryGetValue or their own try blocks.
		/// </summary>
		MediaFileData ParseMediaFileData(Json.JsonObject jentry)
		{
			MediaFileData mediafile = new MediaFileData();

			mediafile.MediaId = (int)jentry["VID"];
			mediafile.OwnerUserId = (int)jentry["UID"];
			mediafile.OwnerFullName = (string)jentry["user_name"];
			mediafile.OwnerBeltelorUrl = (string)jentry["user_url"];
			mediafile.Title = (string)jentry["title"];
			mediafile.Description = (string)jentry["description"];
			mediafile.Keywords = (string)jentry["keyword"];
			mediafile.CategoryName = (string)jentry["channel"];
			// The reply carries only the category name, so the id is recovered by matching names
			// in the login's category list; with no match CategoryId keeps its default.
			if (this.CurrentLogin.CategoryList != null)
			{
				foreach (var category in this.CurrentLogin.CategoryList)
				{
					if (category.Name == mediafile.CategoryName)
					{
						mediafile.CategoryId = category.Id;
						break;
					}
				}
			}
			mediafile.ChannelIds = null;
			mediafile.IsPublic = (string)jentry["type"] == "public";
			Json.JsonValue json;

			// converted present, non-null and not 1 means conversion is still pending: converted=0
			// gives UploadedPendingConvert, while converted=1 or no converted entry gives
			// Uploaded.
			mediafile.MediaState = jentry.TryGetValue("converted", out json) && json != null && (int)json != 1 ? MediaState.UploadedPendingConvert : MediaState.Uploaded;

			try
			{
				// document is tested on its own and the chain that follows starts again at html,
				// so an unknown spctype value leaves SpcType unchanged; errors in this block are
				// logged and do not stop the parse.
				if (jentry.ContainsKey("spctype")) {
					json = jentry["spctype"];
					if ((string)json == "document")
					{
						mediafile.SpcType = SpcType.document;
					}

					if ((string)json == "html")
					{
						mediafile.SpcType = SpcType.html;
					}
					else if ((string)json == "goanimate")
					{
						mediafile.SpcType = SpcType.goanimate;
					}
					else if ((string)json == "iosapp")
					{
						mediafile.SpcType = SpcType.iosapp;
					}
					else if ((string)json == "mixmoov")
					{
						mediafile.SpcType = SpcType.mixmoov;
					}
					else if ((string)json == "normal")
					{
						mediafile.SpcType = SpcType.normal;
					}
					else if ((string)json == "pixton")
					{
						mediafile.SpcType = SpcType.pixton;
					}
					else if ((string)json == "powtoon")
					{
						mediafile.SpcType = SpcType.powtoon;
					}
					else if ((string)json == "prezentit")
					{
						mediafile.SpcType = SpcType.prezentit;
					}
					else if ((string)json == "tikitoki")
					{
						mediafile.SpcType = SpcType.tikitoki;
					}
				}
			} catch (Exception ex) {
				Console.WriteLine (ex.Message + " - " + ex.StackTrace);
			}

			// An unrecognised mediatype value leaves MediaType at its default.
			json = jentry["mediatype"];
			if ((string)json == "video")
			{
				mediafile.MediaType = MediaType.Video;
			}
			else if ((string)json == "audio")
			{
				mediafile.MediaType = MediaType.Audio;
			}
			else if ((string)json == "html")
			{
				mediafile.MediaType = MediaType.Html;
			}
			else if ((string)json == "document")
			{
				mediafile.MediaType = MediaType.Document;
			}
			else if ((string)json == "image")
			{
				mediafile.MediaType = MediaType.Image;
			}
			try
			{
				if (jentry.ContainsKey("file_extension")) {
					mediafile.FileExtension = this.ParseFileExtension((string)jentry["file_extension"]);
				}
			} catch (Exception ex) {
				Console.WriteLine (ex.Message + " - " + ex.StackTrace);
			}
			// creative_common holds the numeric license code, cast straight to the LicenseType
			// enum.
			mediafile.LicenseType = (LicenseType)(int)jentry["creative_common"];

			double duration;
			// Duration arrives as text and is parsed with the invariant culture, so 12.5 means
			// twelve and a half seconds on any device locale; text that does not parse gives 0.
			mediafile.DurationInSeconds = Double.TryParse((string)jentry["duration"], NumberStyles.Any, CultureInfo.InvariantCulture, out duration) ? duration : 0;
			mediafile.Filename = (string)jentry["flvdoname"];
			mediafile.DownloadUrl = jentry.TryGetValue("download_url", out json) ? (string)json : string.Empty;
			mediafile.PdfDownload = jentry.TryGetValue("pdf_download", out json) ? (string)json : string.Empty;
			mediafile.ThumbnailUrl = jentry.TryGetValue("thumbnail_url", out json) ? (string)json : string.Empty;

			// determine more specific thumbnails
			if (!string.IsNullOrEmpty(mediafile.DownloadUrl)
				&& mediafile.DownloadUrl.EndsWith(".pages.zip"))
			{
				// Downloads ending in .pages.zip or .key.zip get a fixed icon in place of the
				// thumbnail the server sent.
				mediafile.ThumbnailUrl = "http://www.videoportal.example/images/mediaicon/pagesicon.png";
			}
			else if (!string.IsNullOrEmpty(mediafile.DownloadUrl)
				&& mediafile.DownloadUrl.EndsWith(".key.zip"))
			{
				mediafile.ThumbnailUrl = "http://www.videoportal.example/images/mediaicon/keynoteicon.png";
			}

			mediafile.ImageUrl = jentry.TryGetValue("image_url", out json) ? (string)json : string.Empty;
			mediafile.VideoUrl = jentry.TryGetValue("video_url", out json) ? (string)json : string.Empty;
			mediafile.NumberOfViews = jentry.TryGetValue("views", out json) && json != null ? (int)json : 0;
			// addtime is Unix seconds read as a double; a missing or null value gives
			// DateTime.MinValue.
			mediafile.AddTime = jentry.TryGetValue("addtime", out json) && json != null ? DateUtils.UnixTimeStampToDateTime((double)json) : DateTime.MinValue;
			try
			{
				// gaddtime is handled the same way but inside a try, so a value that cannot be
				// read as a number leaves GroupAddTime unset instead of failing the parse.
				mediafile.GroupAddTime = jentry.TryGetValue("gaddtime", out json) && json != null ? DateUtils.UnixTimeStampToDateTime((double)json) : DateTime.MinValue;
			} catch {
			}

			// PdfDownload, FileExtension, SpcType and GroupAddTime have no cache column, so a
			// record read back from the cache lacks them.
			this.StoreMediaFileToCache(mediafile);

			return mediafile;
		}

		bool StoreMediaFileToCache(MediaFileData data)
		{
			bool finalResult = false;
			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.CommandText = "INSERT OR REPLACE INTO MediaFiles (MediaId,OwnerUserId,OwnerFullName,OwnerBeltelorUrl,Title,Description,Keywords,CategoryId,CategoryName,ChannelIds,MediaType,LicenseType,IsPublic,AddTime,NumberOfViews,MediaState,Duration,Filename,DownloadUrl,ThumbnailUrl,ImageUrl,VideoUrl) VALUES (@v01,@v02,@v03,@v04,@v05,@v06,@v07,@v08,@v09,@v10,@v11,@v12,@v13,@v14,@v15,@v16,@v17,@v18,@v19,@v20,@v21,@v22)";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@v01", data.MediaId);
					this.mCmd.Parameters.AddWithValue("@v02", data.OwnerUserId);
					this.mCmd.Parameters.AddWithValue("@v03", data.OwnerFullName);
					this.mCmd.Parameters.AddWithValue("@v04", data.OwnerBeltelorUrl);
					this.mCmd.Parameters.AddWithValue("@v05", data.Title);
					this.mCmd.Parameters.AddWithValue("@v06", data.Description);
					this.mCmd.Parameters.AddWithValue("@v07", data.Keywords);
					this.mCmd.Parameters.AddWithValue("@v08", data.CategoryId);
					this.mCmd.Parameters.AddWithValue("@v09", data.CategoryName);
					// A null channel list is stored as an empty string, which StringToIntArray
					// reads back as null.
					this.mCmd.Parameters.AddWithValue("@v10", data.ChannelIds != null ? this.IntArrayToString(data.ChannelIds) : string.Empty);
					this.mCmd.Parameters.AddWithValue("@v11", data.MediaType);
					this.mCmd.Parameters.AddWithValue("@v12", data.LicenseType);
					this.mCmd.Parameters.AddWithValue("@v13", data.IsPublic);
					this.mCmd.Parameters.AddWithValue("@v14", data.AddTime);
					this.mCmd.Parameters.AddWithValue("@v15", data.NumberOfViews);
					this.mCmd.Parameters.AddWithValue("@v16", data.MediaState);
					this.mCmd.Parameters.AddWithValue("@v17", data.DurationInSeconds);
					this.mCmd.Parameters.AddWithValue("@v18", data.Filename);
					this.mCmd.Parameters.AddWithValue("@v19", data.DownloadUrl);
					this.mCmd.Parameters.AddWithValue("@v20", data.ThumbnailUrl);
					this.mCmd.Parameters.AddWithValue("@v21", data.ImageUrl);
					this.mCmd.Parameters.AddWithValue("@v22", data.VideoUrl);
					int result = this.mCmd.ExecuteNonQuery();
					if (result > 0)
					{
						this.CachedMediaListEvolveId += 1;
						finalResult = true;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return finalResult;
		}

		/// <summary>
		/// Grows by one after every successful cache insert or delete, starting at 1, so a caller
		/// that kept an older value can tell the cached media changed.
		/// </summary>
		public int CachedMediaListEvolveId
		{
			get;
			private set;
		}

		/// <summary>
		/// Removes a cached record and, when asked, its local file; the file is deleted only for a
		/// record that IsUploaded reports as not uploaded. Returns true when a row was deleted.
		/// </summary>
		public bool DeleteCachedMediaFile(MediaFileData data, bool deleteFileAsWell = true)
		{
			bool finalResult = false;
			lock (this.mDbLock)
			{
				try
				{
					if (deleteFileAsWell && !data.IsUploaded && !string.IsNullOrEmpty(data.Filename) && File.Exists(data.Filename))
					{
						File.Delete(data.Filename);
					}
					this.mCmd.CommandText = "DELETE FROM MediaFiles WHERE MediaId=@id";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@id", data.MediaId);
					int result = this.mCmd.ExecuteNonQuery();
					if (result > 0)
					{
						this.CachedMediaListEvolveId += 1;
						finalResult = true;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}

			// Runs after mDbLock is released and stops the upload only if this record is the one
			// being sent. ProcessNextMediaFileUpload calls this method with deleteFileAsWell false
			// once an upload succeeds, so the local file stays.
			this.AbortMediaFileUpload(data.MediaId);

			return finalResult;
		}

		/// <summary>
		/// Asks the server to delete one media item; success means an OK object reply with no
		/// errors entry or a null one.
		/// </summary>
		public bool RequestMediaFileRemove(int mediaId)
		{
			bool result = false;

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("videoid", mediaId.ToString());
			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/user/media/remove/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								if (jsonResult != null && jsonResult.JsonType == Json.JsonType.Object)
								{
									result = !jsonResult.ContainsKey("errors") || jsonResult["errors"] == null;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Edits the metadata of an item already on the server by posting the upload fields without
		/// a file through UpdateMediaFile; calling it for an offline record throws. True only when
		/// a result came back and it is not an error.
		/// </summary>
		public bool RequestMediaFileEdit(MediaFileData uploadData)
		{
			if (!uploadData.IsUploaded)
			{
				throw new Exception("RequestMediaFileEdit should only be called for already uploaded media files.");
			}

			MediaFileUploadResult result = this.UpdateMediaFile(uploadData);

			return result != null && !result.IsError;
		}

		/// <summary>
		/// Strips one leading dot and matches exactly, so .pdf and pdf give Pdf while PDF gives
		/// Unknown because the comparison is case-sensitive.
		/// </summary>
		public FileExtension ParseFileExtension(string fileExtension) {
			if (fileExtension.StartsWith(".")) {
				fileExtension = fileExtension.Substring (1);
			}
			if (fileExtension == "doc") {
				return FileExtension.Doc;
			} else if (fileExtension == "docx") {
				return FileExtension.Docx;
			} else if (fileExtension == "epub") {
				return FileExtension.Epub;
			} else if (fileExtension == "pdf") {
				return FileExtension.Pdf;
			} else if (fileExtension == "pages") {
				return FileExtension.Pages;
			}
			return FileExtension.Unknown;
		}

		/// <summary>
		/// Fetches one item by id and parses it through ParseMediaFileData, which also caches it. A
		/// reply without usermedia.data returns an empty MediaFileData rather than null; null means
		/// an exception was caught.
		/// </summary>
		public MediaFileData RequestGetMediaFromId(string mediaId) {
			MediaFileData mediafile = new MediaFileData();
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("vid", mediaId);
			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest("http://www.videoportal.example/api/media/", variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								if (jsonResult.ContainsKey("usermedia"))
								{
									var userMediaJsonValue = jsonResult["usermedia"];
									if (userMediaJsonValue.ContainsKey("data"))
									{
										var dataValue = userMediaJsonValue["data"];
										mediafile = this.ParseMediaFileData((Json.JsonObject)dataValue);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				mediafile = null;
			}
			return mediafile;
		}
		#endregion

		#region Media upload methods

		/// <summary>
		/// True between StartUploadThread and StopUploadThread; it only keeps StartUploadThread
		/// from starting a second worker.
		/// </summary>
		public bool IsUploadThreadStarted
		{
			get;
			private set;
		}

		/// <summary>
		/// Raised from the worker thread after a pending record was processed and its cached row
		/// removed; handlers run on that thread.
		/// </summary>
		public event MediaFileUploadedDelegate MediaFileUploaded;

		public delegate void MediaFileUploadedDelegate(MediaFileUploadedEventArgs args);

		/// <summary>
		/// Event data for MediaFileUploaded: the id the record had in the cache while it was sent,
		/// and the parsed server reply.
		/// </summary>
		public class MediaFileUploadedEventArgs : EventArgs
		{
			public MediaFileUploadedEventArgs()
			{
			}

			public int OfflineMediaId { get; set; }
			public MediaFileUploadResult Result { get; set; }
		}

		/// <summary>
		/// One worker pass: clears the more and abort flags, takes one pending record, publishes it
		/// as the current upload, sends it, and on success deletes the cached row and raises
		/// MediaFileUploaded. The progress counter is bumped at the start and again at the end,
		/// even when nothing was pending, so 4 becomes 5 at the start and 6 at the end and a poller
		/// comparing it sees each pass begin and finish.
		/// </summary>
		void ProcessNextMediaFileUpload()
		{
			this.mUploadThreadMoreFlag = false;
			this.mUploadRequestAbort = false;

			MediaFileData nextUpload = null;

			// Limit 1 fetches a single pending row; GetOfflineMediaFileList adds no ORDER BY for
			// ByAddTime, so the row is whichever SQLite returns first.
			List<MediaFileData> listOffline = Instance.GetOfflineMediaFileList(MediaSortOrder.ByAddTime, true, 1);
			if (listOffline != null && listOffline.Count > 0)
			{
				nextUpload = listOffline[0];
				Console.WriteLine("Uploading item with MediaId {0}", nextUpload.MediaId);
			}

			lock (this.mUploadProgressLock)
			{
				this.mUploadCurrentMediaId = (nextUpload != null ? nextUpload.MediaId : 0);
				this.mUploadCurrentProgressValue = 0;
				this.mUploadCounter++;
			}

			// Finding a record sets the more flag again so the next tick looks for another one;
			// when nothing was found it stays false until AddNewOfflineMediaFile or
			// StartUploadThread sets it.
			if (nextUpload != null)
			{
				this.mUploadThreadMoreFlag = true;
			}

			if (nextUpload != null && !this.mUploadRequestAbort)
			{
				bool uploadFailed = false;
				MediaFileUploadResult result = null;

				if (File.Exists(nextUpload.Filename))
				{
					// The abort field is passed by reference, so AbortMediaFileUpload setting it
					// from another thread stops the copy loop inside RequestMediaFileUpload at its
					// next chunk.
					result = this.RequestMediaFileUpload(nextUpload, ref this.mUploadRequestAbort);

					if (result == null)
					{
						uploadFailed = true;
					}
					else
					{
						uploadFailed = false;
					}
				}

				// A null result from an error or abort keeps the cached row so a later pass
				// retries it. When the file is missing no request is made, uploadFailed stays
				// false, and the row is deleted and the event raised with a null Result.
				if (!uploadFailed)
				{
					var eventArgs = new MediaFileUploadedEventArgs();
					eventArgs.OfflineMediaId = this.mUploadCurrentMediaId;
					eventArgs.Result = result;

					this.DeleteCachedMediaFile(nextUpload, false);

					if (this.MediaFileUploaded != null)
					{
						this.MediaFileUploaded(eventArgs);
					}
				}
			}

			lock (this.mUploadProgressLock)
			{
				this.mUploadCurrentMediaId = 0;
				this.mUploadCurrentProgressValue = 0;
				this.mUploadCounter++;
			}
		}

		/// <summary>
		/// Builds the upload form fields: owner and token always; title, description, keywords,
		/// channel ids, category, privacy and license unless it is a movie-cut upload; updatevid
		/// when the record is already on the server; then media type, file extension and finally
		/// the signature. Channel ids become one value: [7] gives 7, [3, 5, 8] gives 3,5,8, and no
		/// channels give an empty string.
		/// </summary>
		SortedDictionary<string, string> InitUploadVariables(MediaFileData uploadData)
		{
			string combinedChannelIdsString = string.Empty;
			bool morethanone = false;
			if (uploadData.ChannelIds != null)
			{
				if (uploadData.ChannelIds.Length == 1)
				{
					combinedChannelIdsString = uploadData.ChannelIds[0].ToString();
				}
				else if (uploadData.ChannelIds.Length > 1)
				{
					morethanone = true;
					combinedChannelIdsString = string.Join<int>(",", uploadData.ChannelIds);
				}
			}

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			
			if (uploadData.MediaState != MediaState.OfflinePendingMovieCutUpload)
			{
				variables.Add("video_title", uploadData.Title ?? string.Empty);
				variables.Add("video_desc", uploadData.Description ?? string.Empty);
				variables.Add("video_keyword", uploadData.Keywords ?? string.Empty);
				variables.Add("video_group", combinedChannelIdsString);
				variables.Add("video_channel", uploadData.CategoryId.ToString());
				variables.Add("video_privacy", uploadData.IsPublic ? "public" : "private");
				variables.Add("ccommon", ((int)uploadData.LicenseType).ToString());
			}
			if (uploadData.IsUploaded)
			{
				variables.Add("updatevid", uploadData.MediaId.ToString());
			}

			// Image has no case here, so image records are sent without a mediatype field.
			switch (uploadData.MediaType)
			{
				case MediaType.Audio:
					variables.Add("mediatype", "audio");
					break;
				case MediaType.Document:
					variables.Add("mediatype", "document");
					break;
				case MediaType.Html:
					variables.Add("mediatype", "html");
					break;
				case MediaType.Video:
					variables.Add("mediatype", "video");
					break;
			}

			// Each listed FileExtension value is sent as its lowercase name, with Unknown sent as
			// unknown.
			switch (uploadData.FileExtension) {
				case FileExtension.Doc:
					variables.Add("file_extension", "doc");
					break;
				case FileExtension.Docx:
					variables.Add("file_extension", "docx");
					break;
				case FileExtension.Epub:
					variables.Add("file_extension", "epub");
					break;
				case FileExtension.Pages:
					variables.Add("file_extension", "pages");
					break;
				case FileExtension.Pdf:
					variables.Add("file_extension", "pdf");
					break;
				case FileExtension.Unknown:
					variables.Add("file_extension", "unknown");
					break;
			}

			this.AddKeyVariable(variables, morethanone);

			foreach (var kvp in variables)
			{
				// Logs every field to the console with token, token_secret and key masked as ***.
				bool isSecret = kvp.Key == "token" || kvp.Key == "token_secret" || kvp.Key == "key";
				Console.WriteLine("{0}:{1}", kvp.Key, isSecret ? "***" : kvp.Value);
			}

			return variables;
		}

		/// <summary>
		/// Posts one record as multipart/form-data, to user/upload/ when it is pending a normal
		/// upload and to user/moviecut/ for any other state. Records already on the server send
		/// only the field parts; others add the local file as the videoupload part, streamed in 16
		/// KiB chunks while mUploadCurrentProgressValue follows the fraction sent. Returns the
		/// parsed reply, or null on abort, a non-OK status, a non-object reply or an exception.
		/// </summary>
		MediaFileUploadResult RequestMediaFileUpload(MediaFileData uploadData, ref bool abortFlag)
		{
			string filename = uploadData.Filename;

			SortedDictionary<string, string> variables = this.InitUploadVariables(uploadData);
			MediaFileUploadResult uploadResult = null;

			// Progress is reset only for records that will stream a file; metadata-only requests
			// leave it as it was.
			if (!uploadData.IsUploaded)
			{
				lock (this.mUploadProgressLock)
				{
					this.mUploadCurrentProgressValue = 0;
				}
			}

			try
			{
				string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
				byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

				string uploadUrl = WebServiceBaseUrl + (uploadData.MediaState == MediaState.OfflinePendingBelteLorUpload
					? "user/upload/" : "user/moviecut/");
				HttpWebRequest request = this.CreateWebRequest(uploadUrl,
											  "POST",
											  "multipart/form-data; boundary=" + boundary,
											  null);

				request.Timeout = DataManager.WebRequestTimeoutMilliseconds;
				request.ReadWriteTimeout = DataManager.WebRequestTimeoutMilliseconds;

				if (request != null && !abortFlag)
				{
					request.AllowWriteStreamBuffering = false;

					using FileStream fileStream = uploadData.IsUploaded ? null : new FileStream(uploadData.Filename, FileMode.Open, FileAccess.Read);
					MemoryStream headStream = new MemoryStream();
					foreach (KeyValuePair<string, string> kvp in variables)
					{
						headStream.Write(boundarybytes, 0, boundarybytes.Length);
						string header = string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}",
																kvp.Key, kvp.Value);
						byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
						headStream.Write(headerbytes, 0, headerbytes.Length);
					}
					// An already uploaded record opens no file stream, so fileStreamLength below
					// is 0 and the body holds only the field parts and the closing boundary.
					if (fileStream != null)
					{
						headStream.Write(boundarybytes, 0, boundarybytes.Length);
						string header = string.Format("Content-Disposition: form-data; name=\"videoupload\"; filename=\"{0}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
													  filename);
						byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
						headStream.Write(headerbytes, 0, headerbytes.Length);
					}

					MemoryStream tailStream = new MemoryStream();
					byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
					tailStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
					long fileStreamLength = (fileStream != null ? fileStream.Length : 0);
					// The length is fixed before streaming because buffering is off, as in
					// UploadMediaFileFromUrl.
					request.ContentLength = headStream.Length + tailStream.Length + fileStreamLength;

					using Stream rs = request.GetRequestStream();
					byte[] buffer = new Byte[16 * 1024];
					rs.Write(headStream.GetBuffer(), 0, (int)headStream.Length);

					if (fileStream != null)
					{
						
						long bytesSent = 0;
						int bytesRead = 0;

						while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							if (abortFlag)
							{
								break;
							}
							bytesSent += bytesRead;
							rs.Write(buffer, 0, bytesRead);
							lock (this.mUploadProgressLock)
							{
								// Same fraction as in UploadMediaFileFromUrl, read by
								// GetMediaFileUploadProgress; no event is raised from here.
								this.mUploadCurrentProgressValue = (float)((double)bytesSent / fileStreamLength);
							}
						}
						fileStream.Close();
					}

					if (abortFlag)
					{
						rs.Close();
					}
					else
					{

						rs.Write(tailStream.GetBuffer(), 0, (int)tailStream.Length);
						rs.Close();

						using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
						{
							if (response.StatusCode == HttpStatusCode.OK)
							{
								Console.WriteLine("Response StatusCode == OK");
								using (StreamReader reader = new StreamReader(response.GetResponseStream()))
								{
									var jsonResult = Json.JsonValue.Load(reader);
									if (jsonResult != null && jsonResult.JsonType == Json.JsonType.Object)
									{
										uploadResult = this.ParseUploadResult(uploadData, (Json.JsonObject)jsonResult);
									}
								}
							}
							else
							{
								Console.WriteLine("Response StatusCode != OK");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				uploadResult = null;
			}

			return uploadResult;
		}

		/// <summary>
		/// Metadata-only variant used by RequestMediaFileEdit: the same fields as an upload, always
		/// to user/upload/, with no file part, so ContentLength is just the field parts plus the
		/// closing boundary. Returns the parsed reply or null.
		/// </summary>
		MediaFileUploadResult UpdateMediaFile(MediaFileData mediaFile)
		{
			SortedDictionary<string, string> variables = this.InitUploadVariables(mediaFile);
			MediaFileUploadResult uploadResult = null;
			try
			{
				string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
				byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

				string uploadUrl = "http://www.videoportal.example/api/user/upload/";
				HttpWebRequest request = this.CreateWebRequest(uploadUrl,
											  "POST",
											  "multipart/form-data; boundary=" + boundary,
											  null);

				request.Timeout = DataManager.WebRequestTimeoutMilliseconds;
				request.ReadWriteTimeout = DataManager.WebRequestTimeoutMilliseconds;

				if (request != null)
				{
					request.AllowWriteStreamBuffering = false;

					MemoryStream headStream = new MemoryStream();
					foreach (KeyValuePair<string, string> kvp in variables)
					{
						headStream.Write(boundarybytes, 0, boundarybytes.Length);
						string header = string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}",
																kvp.Key, kvp.Value);
						byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
						headStream.Write(headerbytes, 0, headerbytes.Length);
					}

					MemoryStream tailStream = new MemoryStream();
					byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
					tailStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);

					request.ContentLength = headStream.Length + tailStream.Length;

					using Stream rs = request.GetRequestStream();

					rs.Write(headStream.GetBuffer(), 0, (int)headStream.Length);

					rs.Write(tailStream.GetBuffer(), 0, (int)tailStream.Length);
					rs.Close();

					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response.StatusCode == HttpStatusCode.OK)
						{
							Console.WriteLine("Response StatusCode == OK");
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								if (jsonResult != null && jsonResult.JsonType == Json.JsonType.Object)
								{
									uploadResult = this.ParseUploadResult(mediaFile, (Json.JsonObject)jsonResult);
								}
							}
						}
						else
						{
							Console.WriteLine("Response StatusCode != OK");
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				uploadResult = null;
			}
			return uploadResult;
		}

		/// <summary>
		/// Turns the upload reply into a result by its shape: videouploaded carries the new server
		/// id, title, add time, active flag and media URLs; a data object on a movie-cut upload
		/// carries only the link, with id and title copied from the record; errors gives the first
		/// non-empty message, or a fixed fallback text. A reply with none of these gives a result
		/// with every field at its default, not null.
		/// </summary>
		MediaFileUploadResult ParseUploadResult(MediaFileData uploadData, Json.JsonObject root)
		{
			MediaFileUploadResult uploadResult = new MediaFileUploadResult();

			if (root.ContainsKey("videouploaded"))
			{
				var data = root["videouploaded"] as Json.JsonObject;
				if (data != null)
				{
					uploadResult.MediaId = (int)data["vid"];
					uploadResult.Title = (string)data["title"];
					// addtime arrives here as a string of Unix seconds and is parsed before
					// conversion; active counts as true only for the string 1.
					uploadResult.AddTime = DateUtils.UnixTimeStampToDateTime(double.Parse((string)data["addtime"]));
					uploadResult.IsActive = (string)data["active"] == "1";
					Json.JsonValue json;
					uploadResult.DownloadUrl = data.TryGetValue("mp4_url", out json) ? (string)json : string.Empty;
					uploadResult.ThumbnailUrl = data.TryGetValue("thumb_url", out json) ? (string)json : string.Empty;
					uploadResult.ImageUrl = data.TryGetValue("image_url", out json) ? (string)json : string.Empty;
					uploadResult.VideoUrl = data.TryGetValue("video_url", out json) ? (string)json : string.Empty;
				}
			}
			else if (root.ContainsKey("data")
				&& uploadData.MediaState == MediaState.OfflinePendingMovieCutUpload)
			{
				// special data for movie cut uploads
				uploadResult.MediaId = uploadData.MediaId;
				uploadResult.Title = uploadData.Title;

				Json.JsonValue json;
				var data = root["data"] as Json.JsonObject;
				if (data != null)
				{
					uploadResult.VideoUrl = data.TryGetValue("link", out json) ? (string)json : string.Empty;
				}
			}
			else if (root.ContainsKey("errors"))
			{
				uploadResult.MediaId = uploadData.MediaId;
				uploadResult.Title = uploadData.Title;

				var errors = root["errors"] as Json.JsonObject;
				if (errors != null)
				{
					foreach (var m in errors)
					{
						uploadResult.ErrorMessage = (string)m.Value;

						if (!string.IsNullOrEmpty(uploadResult.ErrorMessage))
						{
							break;
						}
					}
					if (string.IsNullOrEmpty(uploadResult.ErrorMessage))
					{
						uploadResult.ErrorMessage = "Kunne ikke få svar fra BelteLor serveren.";
					}

					Console.WriteLine("Upload server error message: " + uploadResult.ErrorMessage);
				}
			}

			return uploadResult;
		}

		/// <summary>
		/// Generation number for the worker: StartUploadThread captures it and StopUploadThread
		/// increments it, so a worker whose captured value no longer matches knows it was stopped.
		/// </summary>
		int mUploadThreadAliveId;
		/// <summary>
		/// Set when there may be pending work; the worker runs a pass only while it is true.
		/// </summary>
		bool mUploadThreadMoreFlag;
		/// <summary>
		/// Passed by reference into the upload methods so a change from any thread stops the
		/// current copy loop; each pass resets it to false.
		/// </summary>
		bool mUploadRequestAbort;

		/// <summary>
		/// Current record id, fraction sent and pass counter, always read and written under
		/// mUploadProgressLock.
		/// </summary>
		int mUploadCurrentMediaId;
		float mUploadCurrentProgressValue;
		int mUploadCounter;

		/// <summary>
		/// mUploadThreadLock is held by the worker for a whole pass including the upload;
		/// mUploadProgressLock is held only briefly around the progress fields.
		/// </summary>
		object mUploadThreadLock;
		object mUploadProgressLock;

		/// <summary>
		/// Starts one background worker on the thread pool unless one is marked as started. The
		/// worker checks once a second: if its captured id is stale it sets the abort flag and
		/// exits, otherwise it runs ProcessNextMediaFileUpload while the more flag is set. Setting
		/// the more flag here makes the first check look for pending records at once.
		/// </summary>
		public void StartUploadThread()
		{
			if (!this.IsUploadThreadStarted)
			{
				this.IsUploadThreadStarted = true;
				this.mUploadThreadMoreFlag = true;

				int aliveId = this.mUploadThreadAliveId;

				ThreadPool.QueueUserWorkItem((state) =>
				{
					DebugMessage("DataManager.UploadThread started, id=" + aliveId);
					// This worker's own flag: a worker that was stopped must not end one started after it.
					bool threadAbort = false;

					try
					{
						while (true)
						{
							lock (this.mUploadThreadLock)
							{
								// The abort flag is set while mUploadThreadLock is held, so it
								// cannot fall in the middle of another worker's pass, and
								// ProcessNextMediaFileUpload clears it at the start of each pass.
								if (aliveId != this.mUploadThreadAliveId)
								{
									threadAbort = true;
									this.mUploadRequestAbort = true;
								}
								else if (this.mUploadThreadMoreFlag)
								{
									this.ProcessNextMediaFileUpload();
								}
							}

							if (threadAbort)
							{
								break;
							}
							// The one-second pause sets the polling rate; an exception caught
							// below also ends this worker.
							Thread.Sleep(1000);
						}
					}
					catch (Exception ex)
					{
						this.HandleException(ex);
					}

					DebugMessage("DataManager.UploadThread stopped, id=" + aliveId);

				});
			}
		}

		/// <summary>
		/// Marks the worker stopped and moves the generation on. An upload in progress runs to its
		/// end; the worker sees the new id on its next check and exits. A later StartUploadThread
		/// captures the new id, so its worker keeps running when the old one exits.
		/// </summary>
		public void StopUploadThread()
		{
			if (this.IsUploadThreadStarted)
			{
				this.IsUploadThreadStarted = false;
				// Not under mUploadThreadLock, which the worker holds for a whole upload.
				Interlocked.Increment(ref this.mUploadThreadAliveId);
			}
		}

		/// <summary>
		/// Copies all three progress values under one lock so they describe the same moment; a
		/// changed uploadCounter tells a poller that a pass started or finished.
		/// </summary>
		public void GetMediaFileUploadProgress(out int currentMediaId, out float currentProgressValue, out int uploadCounter)
		{
			lock (this.mUploadProgressLock)
			{
				currentMediaId = this.mUploadCurrentMediaId;
				currentProgressValue = this.mUploadCurrentProgressValue;
				uploadCounter = this.mUploadCounter;
			}
		}

		/// <summary>
		/// Acts only when mediaId is the record currently being sent: it raises the abort flag read
		/// by the copy loop and clears the current id and progress; any other id changes nothing.
		/// </summary>
		public void AbortMediaFileUpload(int mediaId)
		{
			lock (this.mUploadProgressLock)
			{
				if (this.mUploadCurrentMediaId == mediaId)
				{
					this.mUploadRequestAbort = true;
					this.mUploadCurrentMediaId = 0;
					this.mUploadCurrentProgressValue = 0;
				}
			}
		}

		#endregion

		#region Notification methods

		/// <summary>
		/// After SetNotifications its Notifications list holds the stored unseen notifications,
		/// while Page and TotalPages come from the server fetch.
		/// </summary>
		public NotificationResult CurrentNotifications
		{
			get;
			set;
		}

		/// <summary>
		/// Same version check as the media table. Rows are keyed by an autoincrement Id and
		/// filtered by UserId, so nothing in the schema stops two rows with the same media and
		/// group.
		/// </summary>
		void InitializeNotificationsTable()
		{
			this.mCmd.CommandText = "SELECT Version FROM TableVersions WHERE TableName='Notifications'";
			if (Convert.ToInt32(this.mCmd.ExecuteScalar()) != NotificationsTableVersion)
			{
				this.mCmd.CommandText = "DROP TABLE IF EXISTS Notifications";
				this.mCmd.ExecuteNonQuery();
				this.mCmd.CommandText = "CREATE TABLE IF NOT EXISTS Notifications (Id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, UserId INTEGER NOT NULL, MediaId INTEGER NOT NULL, GroupId INTEGER NOT NULL, Seen BOOL NOT NULL, SeenDate INTEGER)";
				this.mCmd.ExecuteNonQuery();
				this.mCmd.CommandText = "INSERT OR REPLACE INTO TableVersions (TableName,Version) VALUES ('Notifications',@version)";
				this.mCmd.Parameters.Clear();
				this.mCmd.Parameters.AddWithValue("@version", NotificationsTableVersion);
				this.mCmd.ExecuteNonQuery();
				this.DebugMessage("DataManager: Created Notifications table");
			}
		}

		/// <summary>
		/// Inserts one notification for the current user as unseen with SeenDate 0; returns whether
		/// a row was written.
		/// </summary>
		bool AddNotification(Notification notification)
		{
			bool finalResult = false;
			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.CommandText = "INSERT INTO Notifications (UserId,MediaId,GroupId,Seen,SeenDate) VALUES (@v01,@v02,@v03,@v04,@v05)";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@v01", this.CurrentLogin.UserId);
					this.mCmd.Parameters.AddWithValue("@v02", notification.MediaID);
					this.mCmd.Parameters.AddWithValue("@v03", notification.GroupID);
					this.mCmd.Parameters.AddWithValue("@v04", false);
					this.mCmd.Parameters.AddWithValue("@v05", 0);
					int result = this.mCmd.ExecuteNonQuery();
					if (result > 0)
					{
						finalResult = true;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return finalResult;
		}

		/// <summary>
		/// Inserts each notification in turn and returns one success flag per item, in the same
		/// order.
		/// </summary>
		List<bool> AddNotifications(List<Notification> notifications)
		{
			List<bool> returnResult = new List<bool>();
			foreach (var notification in notifications)
			{
				returnResult.Add(AddNotification(notification));
			}
			return returnResult;
		}

		/// <summary>
		/// Reads the current user's stored notifications; with all true the seen filter is ignored,
		/// otherwise only rows whose Seen equals seen come back. Errors are logged and return
		/// whatever was read so far.
		/// </summary>
		List<Notification> GetLocalNotificationsForUser(bool all, bool seen)
		{
			List<Notification> list = new List<Notification>();

			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.Parameters.Clear();

					this.mCmd.CommandText = "SELECT MediaId,GroupId,Seen FROM Notifications";
					this.mCmd.CommandText += " WHERE UserId=@userId";
					this.mCmd.Parameters.AddWithValue("@userId", this.CurrentLogin.UserId);

					if (!all)
					{
						this.mCmd.CommandText += " AND Seen=@seen";
						this.mCmd.Parameters.AddWithValue("@Seen", seen);
					}

					using (SqliteDataReader sReader = this.mCmd.ExecuteReader())
					{
						while (sReader.Read())
						{
							Notification notify = new Notification();
							notify.MediaID = int.Parse(sReader["MediaId"].ToString());
							notify.GroupID = int.Parse(sReader["GroupId"].ToString());
							// MediaId and GroupId go through ToString and int.Parse, so either
							// integer type the provider returns is accepted.
							notify.Seen = (bool)sReader["Seen"];
							list.Add(notify);
						}
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return list;
		}

		/// <summary>
		/// Compares against a snapshot list rather than the database, matching the media and group
		/// pair; the snapshot is loaded on first use and refreshed by GetNotificationsFromServer.
		/// </summary>
		bool DoesNotificationAlreadyExist(Notification notification)
		{
			bool exist = false;
			if (this.mListOfNotifications == null)
			{
				this.mListOfNotifications = this.GetLocalNotificationsForUser();
			}
			foreach (var notify in this.mListOfNotifications)
			{
				if (notification.MediaID == notify.MediaID && notification.GroupID == notify.GroupID)
				{
					exist = true;
					break;
				}
			}
			return exist;
		}

		/// <summary>
		/// Snapshot used by DoesNotificationAlreadyExist; null until first needed.
		/// </summary>
		List<Notification> mListOfNotifications = null;

		/// <summary>
		/// Fetches one page of recent group media and turns each item into a notification, skipping
		/// items whose user_id is the current user. A page of -1 asks for page 1 but keeps at most
		/// two notifications. Page and TotalPages stay 0 when the reply lacks them or the request
		/// fails.
		/// </summary>
		NotificationResult RequestLatestFromGroups(int page = -1)
		{
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			if (page == -1)
			{
				variables.Add("page", "1");
			}
			else
			{
				variables.Add("page", page.ToString());
			}
			variables.Add("order", "groupadd");
			variables.Add("result", NotificationsPerPage.ToString());
			this.AddKeyVariable(variables, false);

			NotificationResult result = new NotificationResult();
			result.TotalPages = 0;
			result.Page = 0;
			result.Notifications = new List<Notification>();

			try
			{
				Random rand = new Random(DateTime.Now.Second);
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/user/latestfromgroups?rand=" + rand.Next(1, int.MaxValue),
					variables);
				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							var jsonResult = Json.JsonValue.Load(reader);
							this.DebugMessage("RequestLatestFromGroups - " + jsonResult.ToString());

							if (jsonResult.ContainsKey("usermedia"))
							{
								var usermedia = jsonResult["usermedia"];

								if (usermedia.ContainsKey("total_pages")) {
									result.TotalPages = (int)usermedia["total_pages"];
								}

								if (usermedia.ContainsKey("page"))
								{
									result.Page = (int)usermedia["page"];
								}

								if (usermedia.ContainsKey("data"))
								{
									var dataValue = usermedia["data"];
									if (dataValue != null
										&& dataValue.JsonType == Json.JsonType.Array)
									{
										int count = 0;
										foreach (var jentry in (Json.JsonArray)dataValue)
										{
											int userId = (int)jentry["user_id"];
											if (userId == this.CurrentLogin.UserId)
											{
												continue;
											}
											Notification notification = new Notification();
											notification.MediaID = (int)jentry["VID"];

											var group = jentry["group"];
											notification.GroupID = (int)group["id"];

											try
											{
												// gaddtime is read as a float of Unix seconds; if it
												// cannot be read, GroupAddTicks becomes -1 and
												// GroupAdd the current local time.
												notification.GroupAddTicks = (float)jentry["gaddtime"];
												notification.GroupAdd = DateUtils.UnixTimeStampToDateTime(notification.GroupAddTicks);
											}
											catch
											{
												notification.GroupAddTicks = -1;
												notification.GroupAdd = DateTime.Now;
											}

											result.Notifications.Add(notification);
											count++;
											if (page == -1 && count == 2)
											{
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}

			return result;
		}

		/// <summary>
		/// With nothing stored, the first two items of page 1 are taken. Otherwise pages are walked
		/// from 1, collecting notifications up to the first one already stored, which ends the
		/// walk. For three pages with a known item third on page 2, all of page 1 plus two from
		/// page 2 are returned. A failed page reports Page and TotalPages of 0, so page becomes 1
		/// and total 0, and the loop ends.
		/// </summary>
		NotificationResult GetNotificationsFromServer()
		{
			this.mListOfNotifications = this.GetLocalNotificationsForUser();

			NotificationResult notificationResult = new NotificationResult();

			if (this.mListOfNotifications.Count == 0)
			{
				notificationResult = this.RequestLatestFromGroups(-1);
			}
			else
			{
				bool exist = false;
				int page = 1;
				int total = 1;
				List<Notification> finalList = new List<Notification>();
				while (page <= total)
				{

					NotificationResult result = this.RequestLatestFromGroups(page);
					// The next page and the total come from each reply, so the returned Page is
					// one past the last page read.
					page = result.Page + 1;
					total = result.TotalPages;
					foreach (var notify in result.Notifications)
					{
						exist = this.DoesNotificationAlreadyExist(notify);
						if (!exist)
						{
							finalList.Add(notify);
						}
						else
						{
							break;
						}
					}
					if (exist)
					{
						break;
					}
				}

				notificationResult.Page = page;
				notificationResult.TotalPages = total;
				notificationResult.Notifications = finalList;
			}

			return notificationResult;
		}

		/// <summary>
		/// Marks current notifications seen in the database, all of them for -1 or one group's
		/// otherwise; CurrentNotifications itself is not changed, and the method always returns
		/// true.
		/// </summary>
		public bool SetAllNotificationsToSeen(int groupId = -1)
		{
			foreach (var notification in this.CurrentNotifications.Notifications)
			{
				if (groupId == -1 || groupId == notification.GroupID)
				{
					ModifyNotification(notification);
				}
			}
			return true;
		}

		/// <summary>
		/// Sets Seen and SeenDate on every stored row of the current user with the same media and
		/// group, so duplicate rows are marked together; SeenDate holds DateTime ticks, not Unix
		/// seconds.
		/// </summary>
		public bool ModifyNotification(Notification notification)
		{
			bool finalResult = false;
			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.CommandText = @"UPDATE Notifications SET
                                                            Seen = @seen, 
															SeenDate = @seenDate
														WHERE UserId == @userId AND MediaId == @mediaId AND GroupId == @groupId";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@seen", true);
					this.mCmd.Parameters.AddWithValue("@seenDate", DateTime.Now.Ticks);
					this.mCmd.Parameters.AddWithValue("@userId", this.CurrentLogin.UserId);
					this.mCmd.Parameters.AddWithValue("@mediaId", notification.MediaID);
					this.mCmd.Parameters.AddWithValue("@groupId", notification.GroupID);
					int result = this.mCmd.ExecuteNonQuery();
					if (result > 0)
					{
						finalResult = true;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return finalResult;
		}

		/// <summary>
		/// Order matters: fetch new notifications, store them as unseen, then replace the list with
		/// every unseen stored row, so unseen notifications from earlier runs are kept as well.
		/// </summary>
		public void SetNotifications()
		{
			Instance.CurrentNotifications = Instance.GetNotificationsFromServer();
			Instance.AddNotifications(Instance.CurrentNotifications.Notifications);

			Instance.CurrentNotifications.Notifications = Instance.GetLocalNotificationsForUser(false);
		}

		/// <summary>
		/// Counts notifications in CurrentNotifications for one group; any negative groupId counts
		/// them all, and a missing or empty list gives 0.
		/// </summary>
		public int GetNumberOfNotificationsForGroup(int groupId)
		{
			int count = 0;
			if (this.CurrentNotifications != null && this.CurrentNotifications.Notifications != null && this.CurrentNotifications.Notifications.Count > 0)
			{
				if (groupId > -1)
				{
					foreach (var notification in this.CurrentNotifications.Notifications)
					{
						if (notification.GroupID == groupId)
						{
							count++;
						}
					}
				}
				else
				{
					count = this.CurrentNotifications.Notifications.Count;
				}
			}
			return count;
		}

		//Check whether the notification has media id & group action
		//if yes, means the media is new:)
		public bool GetIsMediaNew(int mediaId, int groupId)
		{
			// After SetNotifications the list holds unseen stored rows, so new here means an
			// unseen notification for this media and group pair.
			bool isNew = false;
			if (this.CurrentNotifications != null && this.CurrentNotifications.Notifications != null && this.CurrentNotifications.Notifications.Count > 0)
			{
				foreach (var notification in this.CurrentNotifications.Notifications)
				{
					if (notification.MediaID == mediaId && notification.GroupID == groupId)
					{
						isNew = true;
						break;
					}
				}
			}
			return isNew;
		}

		/// <summary>
		/// No argument returns every stored row for the user; the bool overload returns only rows
		/// with that seen state.
		/// </summary>
		public List<Notification> GetLocalNotificationsForUser()
		{
			return this.GetLocalNotificationsForUser(true, false);
		}

		public List<Notification> GetLocalNotificationsForUser(bool seen)
		{
			return this.GetLocalNotificationsForUser(false, seen);
		}

		#endregion

		#region Channel methods

		/// <summary>
		/// Loads the user's channels from list/group and replaces CurrentLogin.ChannelList.
		/// Optional fields each have a try with a default, so one bad field keeps the channel:
		/// allowpodcast 1 or 0 maps to true or false, hidesharing is inverted into ShowSharing, and
		/// hidememlist 2, 1 and 0 map to JustAdminsCanSee, No and Yes. A reply without group_list
		/// still returns true; false means an exception was caught.
		/// </summary>
		public bool RequestChannelList(MediaSortOrder sortOrder = MediaSortOrder.ByName, bool allowUpload = false)
		{
			bool success = true;

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			switch (sortOrder)
			{
				case MediaSortOrder.ByName:
					variables.Add("order", "name");
					variables.Add("sort", "asc");
					break;
				case MediaSortOrder.ByAddTime:
					variables.Add("order", "addtime");
					variables.Add("sort", "desc");
					break;
			}

			if (allowUpload)
			{
				variables.Add("allowuplist", "true");
			}
			else
			{
				variables.Add("allowuplist", "false");
			}

			this.AddKeyVariable(variables, false);

			try
			{
				Random rand = new Random(DateTime.Now.Second);
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/list/group?rand=" + rand.Next(1, int.MaxValue),
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								// The body is kept as text because it is parsed twice, once with
								// System.Json for the fields and once with Newtonsoft for the
								// order.
								string responseText = reader.ReadToEnd();
								var jsonResult = Json.JsonValue.Parse(responseText);
								this.DebugMessage("RequestChannelList - " + jsonResult.ToString());

								if (jsonResult.ContainsKey("group_list"))
								{
									var groupList = jsonResult["group_list"];
									if (groupList != null)
									{
										var groups = groupList["groups"];
										// The rebuild runs under lock(this), so two calls cannot
										// interleave their lists.
										if (groups != null) lock (this)
										{
											this.CurrentLogin.ChannelList = new List<ChannelData>();
											foreach (var group in (Json.JsonObject)groups)
											{
												ChannelData channel = new ChannelData();
												// Channel ids are the object's keys parsed as
												// integers; a non-numeric key throws and fails the
												// whole call.
												channel.Id = int.Parse(group.Key);
												try
												{
													channel.OwnerId = int.Parse((string)group.Value["OID"]);
												}
												catch
												{
													channel.OwnerId = -1;
												}
												try
												{
													channel.OwnerName = (string)group.Value["owner_name"];
												}
												catch
												{
													channel.OwnerName = string.Empty;
												}
												channel.Url = (string)group.Value["url"];
												channel.Name = (string)group.Value["name"];
												channel.Description = (string)group.Value["desc"];
												channel.ImageUrl = (string)group.Value["image"];
												try
												{
													channel.ImageType = (string)group.Value["image_type"];
												}
												catch
												{
													channel.ImageType = string.Empty;
												}
												try
												{
													var type = (string)group.Value["group_type"];
													if (type == "private_owner_approval")
													{
														channel.GroupType = GroupType.PrivateOwnerApproval;
													}
													else if (type == "private_owner_invite")
													{
														channel.GroupType = GroupType.PrivateOwnerInvite;
													}
													else if (type == "public")
													{
														channel.GroupType = GroupType.Public;
													}
												}
												catch
												{
													channel.GroupType = GroupType.PrivateOwnerApproval;
												}
												try
												{
													var type = (string)group.Value["video_upload_type"];
													if (type == "owner_only")
													{
														channel.VideoUploadType = VideoUploadType.OwnerOnly;
													}
													else if (type == "owner_approve")
													{
														channel.VideoUploadType = VideoUploadType.OwnerApprove;
													}
													else if (type == "immediate")
													{
														channel.VideoUploadType = VideoUploadType.Immediate;
													}
												}
												catch
												{
													channel.VideoUploadType = VideoUploadType.OwnerOnly;
												}
												try
												{
													var type = (string)group.Value["forum_upload_type"];
													if (type == "immediate")
													{
														channel.ForumUploadType = ForumUploadType.Immediate;
													}
													else if (type == "owner_only")
													{
														channel.ForumUploadType = ForumUploadType.OwnerOnly;
													}
												}
												catch
												{
													channel.ForumUploadType = ForumUploadType.OwnerOnly;
												}
												try
												{
													int value = int.Parse((string)group.Value["allowpodcast"]);
													if (value == 1)
													{
														channel.AllowPodcast = true;
													}
													else if (value == 0)
													{
														channel.AllowPodcast = false;
													}
												}
												catch
												{
													channel.AllowPodcast = false;
												}
												try
												{
													int value = int.Parse((string)group.Value["hidesharing"]);
													if (value == 0)
													{
														channel.ShowSharing = true;
													}
													else if (value == 1)
													{
														channel.ShowSharing = false;
													}
												}
												catch
												{
													channel.ShowSharing = true;
												}
												try
												{
													channel.Password = (string)group.Value["p_password"];
												}
												catch
												{
													channel.Password = string.Empty;
												}
												try
												{
													int value = int.Parse((string)group.Value["isolatemem"]);
													if (value == 1)
													{
														channel.IsolateMember = true;
													}
													else if (value == 0)
													{
														channel.IsolateMember = false;
													}
												}
												catch
												{
													channel.IsolateMember = false;
												}
												try
												{
													int value = int.Parse((string)group.Value["hidememlist"]);
													if (value == 2)
													{
														channel.HideMembersList = HideMembersList.JustAdminsCanSee;
													}
													else if (value == 1)
													{
														channel.HideMembersList = HideMembersList.No;
													}
													else if (value == 0)
													{
														channel.HideMembersList = HideMembersList.Yes;
													}
												}
												catch
												{
													channel.HideMembersList = HideMembersList.No;
												}
												this.CurrentLogin.ChannelList.Add(channel);
											}
											// System.Json orders the groups by key; show them in the order the portal sent them.
											var sent = ((Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(responseText)["group_list"]["groups"]).Properties().Select(p => int.Parse(p.Name)).ToList();
											// Each channel is placed by the index of its id in the
											// sent order, so sent ids 12, 3, 7 put channel 12
											// first and channel 7 last.
											this.CurrentLogin.ChannelList = this.CurrentLogin.ChannelList.OrderBy(c => sent.IndexOf(c.Id)).ToList();
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Creates a channel. Enum settings are sent as the strings GetEnumDescription returns, and
		/// the flags use the encodings RequestChannelList reads: podcast and isolation as 1 or 0,
		/// sharing inverted so ShowSharing true sends hidesharing 0, and member lists Yes, No and
		/// JustAdminsCanSee as 0, 1 and 2. Error stays empty on success, holds the errors JSON when
		/// the server reports any, or the exception text; groupdata supplies the new id, name and
		/// URL.
		/// </summary>
		public CreateChannelResult RequestCreateChannel(CreateChannel channel)
		{
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			variables.Add("group_name", channel.GroupName);
			variables.Add("description", channel.Description);
			variables.Add("group_type", channel.GetEnumDescription(channel.GroupType));
			variables.Add("video_upload_type", channel.GetEnumDescription(channel.VideoUploadType));
			variables.Add("forum_upload_type", channel.GetEnumDescription(channel.ForumUploadType));
			if (channel.AllowPodcast)
			{
				variables.Add("allowpodcast", "1");
			}
			else
			{
				variables.Add("allowpodcast", "0");
			}

			variables.Add("p_password", channel.Password);
			if (channel.IsolateMember)
			{
				variables.Add("isolatemem", "1");
			}
			else
			{
				variables.Add("isolatemem", "0");
			}

			if (channel.ShowSharing)
			{
				variables.Add("hidesharing", "0");
			}
			else
			{
				variables.Add("hidesharing", "1");
			}

			switch (channel.HideMembersList)
			{
				case HideMembersList.Yes:
					variables.Add("hidememlist", "0");
					break;
				case HideMembersList.No:
					variables.Add("hidememlist", "1");
					break;
				case HideMembersList.JustAdminsCanSee:
					variables.Add("hidememlist", "2");
					break;
			}

			this.AddKeyVariable(variables, false);

			CreateChannelResult result = new CreateChannelResult();
			result.Error = string.Empty;

			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/group/",
					variables);
				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							var jsonResult = Json.JsonValue.Load(reader);
							this.DebugMessage("RequestCreateChannel - " + jsonResult.ToString());
							if (jsonResult.ContainsKey("errors"))
							{
								var errors = jsonResult["errors"];
								if (errors != null)
								{
									result.Error = errors.ToString();
								}
							}

							if (jsonResult.ContainsKey("groupdata"))
							{
								var data = jsonResult["groupdata"];
								result.ChannelId = (int)data["GID"];
								result.Name = (string)data["name"];
								result.ChannelUrl = (string)data["group_url"];
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				result.Error = ex.Message + " - " + ex.StackTrace;
			}
			return result;
		}

		/// <summary>
		/// Deletes a channel. Success stays true when the reply has no errors entry, becomes false
		/// when that entry is non-null, and false on any exception.
		/// </summary>
		public bool RequestDeleteChannel(int channelId)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("gid", string.Empty + channelId);
			variables.Add("method", "delete");

			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/group/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
								if (jsonResult.ContainsKey("errors"))
								{
									var errors = jsonResult["errors"];
									if (errors == null)
									{
										success = true;
									}
									else
									{
										success = false;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Edits a channel with the same field encodings as RequestCreateChannel plus gid and
		/// method=edit; success follows the errors entry as in RequestDeleteChannel.
		/// </summary>
		public bool RequestEditChannel(ChannelData channel)
		{
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("gid", string.Empty + channel.Id);
			variables.Add("method", "edit");
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			variables.Add("group_name", channel.Name);
			variables.Add("description", channel.Description);
			variables.Add("group_type", channel.GetEnumDescription(channel.GroupType));
			variables.Add("video_upload_type", channel.GetEnumDescription(channel.VideoUploadType));
			variables.Add("forum_upload_type", channel.GetEnumDescription(channel.ForumUploadType));

			if (channel.AllowPodcast)
			{
				variables.Add("allowpodcast", "1");
			}
			else
			{
				variables.Add("allowpodcast", "0");
			}

			variables.Add("p_password", channel.Password);
			if (channel.IsolateMember)
			{
				variables.Add("isolatemem", "1");
			}
			else
			{
				variables.Add("isolatemem", "0");
			}

			if (channel.ShowSharing)
			{
				variables.Add("hidesharing", "0");
			}
			else
			{
				variables.Add("hidesharing", "1");
			}

			switch (channel.HideMembersList)
			{
				case HideMembersList.Yes:
					variables.Add("hidememlist", "0");
					break;
				case HideMembersList.No:
					variables.Add("hidememlist", "1");
					break;
				case HideMembersList.JustAdminsCanSee:
					variables.Add("hidememlist", "2");
					break;
			}

			this.AddKeyVariable(variables, false);

			bool success = true;
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/group/",
					variables);
				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						{
							var jsonResult = Json.JsonValue.Load(reader);
							this.DebugMessage("RequestEditChannel - " + jsonResult.ToString());
							if (jsonResult.ContainsKey("errors"))
							{
								var errors = jsonResult["errors"];
								if (errors == null)
								{
									success = true;
								}
								else
								{
									success = false;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Removes one media item from a channel. A reply with group_list rebuilds
		/// CurrentLogin.ChannelList with only id, owner, URL, name, description and image fields,
		/// so the settings RequestChannelList fills stay at their defaults. OID and owner_name are
		/// read without their own try here, so a failing read ends in the catch and returns false.
		/// </summary>
		public bool RequestRemoveMediaFromChannel(int channelId, int mediaId)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("action", "remove");
			variables.Add("gid", string.Empty + channelId);
			variables.Add("vidlist", string.Empty + mediaId);

			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/list/group/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());

								if (jsonResult.ContainsKey("group_list"))
								{
									var groupList = jsonResult["group_list"];
									if (groupList != null)
									{
										var groups = groupList["groups"];
										if (groups != null)
										{
											this.CurrentLogin.ChannelList = new List<ChannelData>();
											foreach (var group in (Json.JsonObject)groups)
											{
												ChannelData channel = new ChannelData();
												channel.Id = int.Parse(group.Key);
												channel.OwnerId = int.Parse((string)group.Value["OID"]);
												channel.OwnerName = (string)group.Value["owner_name"];
												channel.Url = (string)group.Value["url"];
												channel.Name = (string)group.Value["name"];
												channel.Description = (string)group.Value["desc"];
												channel.ImageUrl = (string)group.Value["image"];
												try
												{
													channel.ImageType = (string)group.Value["image_type"];
												}
												catch
												{
													channel.ImageType = string.Empty;
												}
												this.CurrentLogin.ChannelList.Add(channel);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Adds media to a channel, sending mediaIds unchanged as vidlist. The reply's
		/// actionsresult is not inspected, so the result is false only when an exception is caught.
		/// </summary>
		public bool RequestAddMediaToChannel(int channelId, string mediaIds)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("action", "addmedia");
			variables.Add("gid", string.Empty + channelId);
			variables.Add("vidlist", mediaIds);

			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/list/group/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);

								if (jsonResult.ContainsKey("actionsresult"))
								{
									var actionsresult = jsonResult["actionsresult"];
									if (actionsresult != null)
									{
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Removes members by Uid: ids 4 and 9 build 4,9, after which the trailing comma is
		/// trimmed, and an empty list sends an empty memlist. A reply with group_list rebuilds
		/// ChannelList as in RequestRemoveMediaFromChannel.
		/// </summary>
		public bool RequestRemoveMembersFromChannel(int channelId, List<Member> members)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("action", "removemember");
			variables.Add("gid", string.Empty + channelId);
			string uids = string.Empty;
			foreach (var member in members)
			{
				uids = uids + member.Uid + ",";
			}

			if (uids.EndsWith(","))
			{
				uids = uids.Remove(uids.LastIndexOf(","));
			}

			variables.Add("memlist", uids);

			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/list/group/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
								if (jsonResult.ContainsKey("group_list"))
								{
									var groupList = jsonResult["group_list"];
									if (groupList != null)
									{
										var groups = groupList["groups"];
										if (groups != null)
										{
											this.CurrentLogin.ChannelList = new List<ChannelData>();
											foreach (var group in (Json.JsonObject)groups)
											{
												ChannelData channel = new ChannelData();
												channel.Id = int.Parse(group.Key);
												channel.OwnerId = int.Parse((string)group.Value["OID"]);
												channel.OwnerName = (string)group.Value["owner_name"];
												channel.Url = (string)group.Value["url"];
												channel.Name = (string)group.Value["name"];
												channel.Description = (string)group.Value["desc"];
												channel.ImageUrl = (string)group.Value["image"];
												try
												{
													channel.ImageType = (string)group.Value["image_type"];
												}
												catch
												{
													channel.ImageType = string.Empty;
												}
												this.CurrentLogin.ChannelList.Add(channel);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		#endregion

		#region Comment methods

		/// <summary>
		/// After SetComments it holds the current user's unseen stored comments, which the count
		/// and new-comment helpers search.
		/// </summary>
		public List<Comment> CurrentComments
		{
			get;
			set;
		}

		/// <summary>
		/// Same version check as the other tables; rows are filtered by CurrentUserId, so each
		/// logged-in user sees only the comment state stored for them.
		/// </summary>
		void InitializeCommentsTable()
		{
			this.mCmd.CommandText = "SELECT Version FROM TableVersions WHERE TableName='Comments'";
			if (Convert.ToInt32(this.mCmd.ExecuteScalar()) != CommentsTableVersion)
			{
				this.DebugMessage("Dropping Comments database and creating new!");
				this.mCmd.CommandText = "DROP TABLE IF EXISTS Comments";
				this.mCmd.ExecuteNonQuery();
				this.mCmd.CommandText = "CREATE TABLE IF NOT EXISTS Comments (Id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL UNIQUE, CurrentUserId INTEGER NOT NULL, UserId INTEGER NOT NULL, CommentId INTEGER NOT NULL, MediaId INTEGER NOT NULL, GroupId INTEGER NOT NULL, Seen BOOL NOT NULL, SeenDate INTEGER)";
				this.mCmd.ExecuteNonQuery();
				this.mCmd.CommandText = "INSERT OR REPLACE INTO TableVersions (TableName,Version) VALUES ('Comments',@version)";
				this.mCmd.Parameters.Clear();
				this.mCmd.Parameters.AddWithValue("@version", CommentsTableVersion);
				this.mCmd.ExecuteNonQuery();
				this.DebugMessage("DataManager: Created Comments table");
			}
		}

		/// <summary>
		/// Stores one comment for the current user as unseen with SeenDate 0; returns whether a row
		/// was written.
		/// </summary>
		bool AddComment(Comment comment)
		{
			bool finalResult = false;
			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.CommandText = "INSERT INTO Comments (CurrentUserId,UserId,CommentId,MediaId,GroupId,Seen,SeenDate) VALUES (@v01,@v02,@v03,@v04,@v05,@v06,@v07)";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@v01", this.CurrentLogin.UserId);
					this.mCmd.Parameters.AddWithValue("@v02", comment.UserId);
					this.mCmd.Parameters.AddWithValue("@v03", comment.CommentId);
					this.mCmd.Parameters.AddWithValue("@v04", comment.MediaId);
					this.mCmd.Parameters.AddWithValue("@v05", comment.GroupId);
					this.mCmd.Parameters.AddWithValue("@v06", false);
					this.mCmd.Parameters.AddWithValue("@v07", 0);
					int result = this.mCmd.ExecuteNonQuery();
					if (result > 0)
					{
						this.DebugMessage("AddComment: " + result);
						finalResult = true;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return finalResult;
		}

		/// <summary>
		/// Inserts each comment in turn and returns one success flag per comment, in the same
		/// order.
		/// </summary>
		List<bool> AddComments(List<Comment> comments)
		{
			List<bool> returnResult = new List<bool>();
			foreach (var comment in comments)
			{
				returnResult.Add(AddComment(comment));
			}
			return returnResult;
		}

		/// <summary>
		/// Reads the current user's stored comments; with all true the seen filter is ignored,
		/// otherwise only rows with that Seen value come back. Errors are logged and return
		/// whatever was read so far.
		/// </summary>
		List<Comment> GetLocalCommentsForUser(bool all, bool seen)
		{
			List<Comment> list = new List<Comment>();

			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.Parameters.Clear();

					this.mCmd.CommandText = "SELECT UserId,CommentId,MediaId,GroupId,Seen FROM Comments";
					this.mCmd.CommandText += " WHERE CurrentUserId=@currentUserId";
					this.mCmd.Parameters.AddWithValue("@currentUserId", this.CurrentLogin.UserId);

					if (!all)
					{
						this.mCmd.CommandText += " AND Seen=@seen";
						this.mCmd.Parameters.AddWithValue("@Seen", seen);
					}

					using (SqliteDataReader sReader = this.mCmd.ExecuteReader())
					{
						while (sReader.Read())
						{
							Comment comment = new Comment();
							comment.UserId = int.Parse (sReader["UserId"].ToString ());
							comment.CommentId = int.Parse (sReader ["CommentId"].ToString ());
							comment.MediaId = int.Parse (sReader ["MediaId"].ToString ());
							comment.GroupId = int.Parse(sReader["GroupId"].ToString());
							comment.Seen = (bool)sReader["Seen"];
							list.Add(comment);
						}
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return list;
		}

		/// <summary>
		/// Matches on CommentId alone against a snapshot loaded on first use, which
		/// GetCommentsFromServer refreshes before each run of checks.
		/// </summary>
		bool DoesCommentAlreadyExist(Comment comment)
		{
			bool exist = false;
			if (this.mListOfComments == null)
			{
				this.mListOfComments = this.GetLocalCommentsForUser();
			}
			foreach (var oldComment in this.mListOfComments)
			{
				if (comment.CommentId == oldComment.CommentId)
				{
					exist = true;
					break;
				}
			}
			return exist;
		}

		/// <summary>
		/// Snapshot used by DoesCommentAlreadyExist; null until first needed.
		/// </summary>
		List<Comment> mListOfComments = null;

		/// <summary>
		/// Fetches comments newer than a time kept in Prefs under the user id followed by _date.
		/// Every call stores the current time for the next one; an OK reply with a results array
		/// sets Success, and an exception gives null Data with the exception text as Message.
		/// </summary>
		Response<List<Comment>> RequestGetNewComments()
		{
			Response<List<Comment>> response = new Response<List<Comment>>();
			response.Data = new List<Comment>();

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			// Token fields are added only when a login with a non-empty TokenSecret exists.
			if (this.CurrentLogin != null && !string.IsNullOrEmpty(this.CurrentLogin.TokenSecret))
			{
				variables.Add("uid", this.CurrentLogin.UserId.ToString());
				variables.Add("token", this.CurrentLogin.Token);
				variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			}
			variables.Add("method", "listnewer");

			long since = long.Parse(Prefs.GetString(DataManager.Instance.CurrentLogin.UserId + "_date", "0"));
			if (since == 0)
			{
				// With no stored value the window starts at local midnight two days back, whatever
				// hour the call is made.
				DateTime now = DateTime.Now;
				DateTime date = new DateTime(now.Year, now.Month, now.Day).AddDays(-2);
				since = (long)DateUtils.DateTimeToUnixTimeStamp(date);
			}
			else
			{
				// The stored value is DateTime ticks from the previous call; one day is subtracted
				// before converting to Unix seconds, so consecutive windows overlap by a day.
				since = (long)DateUtils.DateTimeToUnixTimeStamp(new DateTime(since).AddDays(-1));
			}
			// The new marker is saved before the request is sent, so a failed request still moves
			// it forward.
			Prefs.SetString(DataManager.Instance.CurrentLogin.UserId + "_date", "" + DateTime.Now.Ticks);
			variables.Add("since", "" + since);
			this.AddKeyVariable(variables, false);
			try
			{
				Random rand = new Random(DateTime.Now.Second);
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/comments?rand=" + rand.Next(1, int.MaxValue),
					variables);
				if (request != null)
				{
					using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
					{
						if (webResponse == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (webResponse.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage("RequestGetNewComments - " + jsonResult.ToString());
								if (jsonResult.ContainsKey("results"))
								{
									var results = jsonResult["results"];
									if (results != null && results.JsonType == Json.JsonType.Array)
									{
										foreach (var jentry in (Json.JsonArray)results)
										{
											var comment = new Comment();
											comment.CommentId = (int)jentry["COMID"];
											comment.MediaId = (int)jentry["VID"];
											comment.UserId = (int)jentry["UID"];
											comment.UserName = (string)jentry["username"];
											comment.CommentText = (string)jentry["commen"];
											comment.Ticks = (long)jentry["addtime"];
											comment.AddTime = DateUtils.UnixTimeStampToDateTime(comment.Ticks);
											try
											{
												// GID is optional: a missing or unreadable value
												// leaves GroupId at its default.
												comment.GroupId = (int)jentry["GID"];
											}
											catch
											{
											}

											response.Data.Add(comment);
										}

										// Success is set only when results is an array; an OK
										// reply without one returns Success false with an empty
										// list.
										response.Success = true;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				response.Data = null;
				response.Success = false;
				response.Message = ex.Message + " - " + ex.StackTrace;
			}
			return response;
		}

		/// <summary>
		/// With nothing stored, every fetched comment counts as new. Otherwise each fetched comment
		/// is checked by id and known ones are skipped while the rest are still checked, unlike the
		/// notification walk, which stops at the first known item.
		/// </summary>
		List<Comment> GetCommentsFromServer()
		{
			this.mListOfComments = this.GetLocalCommentsForUser();

			List<Comment> finalResult = new List<Comment>();
			if (this.mListOfComments.Count == 0)
			{
				var response = this.RequestGetNewComments();
				if (response != null && response.Data != null && response.Data.Count != 0)
				{
					finalResult = response.Data;
				}
			}
			else
			{
				bool exist = false;

				List<Comment> finalList = new List<Comment>();
				var response = this.RequestGetNewComments();
				if (response != null && response.Data != null && response.Data.Count != 0)
				{
					foreach (var comment in response.Data)
					{
						exist = this.DoesCommentAlreadyExist(comment);
						if (!exist)
						{
							finalList.Add(comment);
						}
					}
				}

				finalResult = finalList;
			}

			return finalResult;
		}

		/// <summary>
		/// Marks stored comments seen, all of them for -1 or one group's otherwise; CurrentComments
		/// is not changed and the method always returns true.
		/// </summary>
		public bool SetAllCommentsToSeen(int groupId = -1)
		{
			foreach (var comment in this.CurrentComments)
			{
				if (groupId == -1 || groupId == comment.GroupId)
				{
					ModifyComment(comment);
				}
			}
			return true;
		}

		/// <summary>
		/// Like SetAllCommentsToSeen but filtered by media, with -1 marking every current comment.
		/// </summary>
		public bool SetCommentsToSeenForMedia(int mediaId)
		{
			foreach (var comment in this.CurrentComments)
			{
				if (mediaId == -1 || mediaId == comment.MediaId)
				{
					ModifyComment(comment);
				}
			}
			return true;
		}

		/// <summary>
		/// Updates the stored row for the current user and this CommentId; SeenDate gets DateTime
		/// ticks.
		/// </summary>
		public bool ModifyComment(Comment comment)
		{
			bool finalResult = false;
			lock (this.mDbLock)
			{
				try
				{
					this.mCmd.CommandText = @"UPDATE Comments SET
                                                            Seen = @seen, 
															SeenDate = @seenDate
														WHERE CurrentUserId == @currentUserId AND CommentId == @commentId";
					this.mCmd.Parameters.Clear();
					this.mCmd.Parameters.AddWithValue("@seen", true);
					this.mCmd.Parameters.AddWithValue("@seenDate", DateTime.Now.Ticks);
					this.mCmd.Parameters.AddWithValue("@currentUserId", this.CurrentLogin.UserId);
					this.mCmd.Parameters.AddWithValue("@commentId", comment.CommentId);
					int result = this.mCmd.ExecuteNonQuery();
					if (result > 0)
					{
						this.DebugMessage("ModifyComment: " + result);
						finalResult = true;
					}
				}
				catch (Exception ex)
				{
					this.HandleException(ex);
				}
			}
			return finalResult;
		}

		/// <summary>
		/// Fetch, store as unseen, then reload every unseen stored comment; the reload comes last
		/// so it includes the rows just inserted.
		/// </summary>
		public void SetComments()
		{
			Instance.CurrentComments = Instance.GetCommentsFromServer();
			Instance.AddComments(Instance.CurrentComments);

			Instance.CurrentComments = Instance.GetLocalCommentsForUser(false);
		}

		/// <summary>
		/// Counts current comments for one group; a negative id counts them all, and a missing or
		/// empty list gives 0.
		/// </summary>
		public int GetNumberOfCommentsForGroup(int groupId)
		{
			int count = 0;
			if (this.CurrentComments != null && this.CurrentComments.Count > 0)
			{
				if (groupId > -1)
				{
					foreach (var comment in this.CurrentComments)
					{
						if (comment.GroupId == groupId)
						{
							count++;
						}
					}
				}
				else
				{
					count = this.CurrentComments.Count;
				}
			}
			return count;
		}

		/// <summary>
		/// Counts current comments on one media item; a negative id counts them all, and a missing
		/// or empty list gives 0.
		/// </summary>
		public int GetNumberOfCommentsForMedia(int mediaId)
		{
			int count = 0;
			if (this.CurrentComments != null && this.CurrentComments.Count > 0)
			{
				if (mediaId > -1)
				{
					foreach (var comment in this.CurrentComments)
					{
						if (comment.MediaId == mediaId)
						{
							count++;
						}
					}
				}
				else
				{
					count = this.CurrentComments.Count;
				}
			}
			return count;
		}

		//Check whether the comment is new or not
		//if yes, means the comment is new:)
		public bool GetIsCommentNew(int commentId)
		{
			// True when commentId is among the unseen comments loaded by SetComments.
			bool isNew = false;
			if (this.CurrentComments != null && this.CurrentComments.Count > 0)
			{
				foreach (var comment in this.CurrentComments)
				{
					if (comment.CommentId == commentId)
					{
						isNew = true;
						break;
					}
				}
			}
			return isNew;
		}

		/// <summary>
		/// No argument returns every stored comment for the user; the bool overload returns only
		/// rows with that seen state.
		/// </summary>
		public List<Comment> GetLocalCommentsForUser()
		{
			return this.GetLocalCommentsForUser(true, false);
		}

		public List<Comment> GetLocalCommentsForUser(bool seen)
		{
			return this.GetLocalCommentsForUser(false, seen);
		}

		/// <summary>
		/// Lists every comment on one media item with method=list. Unlike RequestGetNewComments it
		/// does not read GID. Success is true only when results is an array; an exception gives
		/// null Data, Success false and the exception text as Message.
		/// </summary>
		public Response<List<Comment>> RequestGetComments(int mediaId)
		{
			Response<List<Comment>> response = new Response<List<Comment>>();
			response.Data = new List<Comment>();

			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("vid", string.Empty + mediaId);
			variables.Add("method", "list");

			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/comments/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
					{
						if (webResponse == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (webResponse.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
								if (jsonResult.ContainsKey("results"))
								{
									var results = jsonResult["results"];
									if (results != null && results.JsonType == Json.JsonType.Array)
									{
										foreach (var jentry in (Json.JsonArray)results)
										{
											var comment = new Comment();
											comment.CommentId = (int)jentry["COMID"];
											comment.MediaId = (int)jentry["VID"];
											comment.UserId = (int)jentry["UID"];
											comment.UserName = (string)jentry["username"];
											comment.CommentText = (string)jentry["commen"];
											comment.Ticks = (long)jentry["addtime"];
											comment.AddTime = DateUtils.UnixTimeStampToDateTime(comment.Ticks);

											response.Data.Add(comment);
										}

										response.Success = true;
									}

								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				response.Data = null;
				response.Success = false;
				response.Message = ex.Message + " - " + ex.StackTrace;
			}
			return response;
		}

		/// <summary>
		/// Posts a new comment; false when the reply has a non-null errors entry or an exception is
		/// caught.
		/// </summary>
		public bool RequestCreateComment(int mediaId, string comment)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("vid", string.Empty + mediaId);
			variables.Add("method", "create");
			this.AddKeyVariable(variables, false);
			// text is Base64 of the UTF-8 comment and is added after signing, so it is outside the
			// hash; hi is sent as aGk=.
			variables.Add("text", DataManager.EncodeToBase64(comment));
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/comments/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
								if (jsonResult.ContainsKey("errors"))
								{
									var errors = jsonResult["errors"];
									if (errors != null)
									{
										success = false;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Updates a comment with the same Base64 text handling as RequestCreateComment; the reply
		/// is only logged, so the result is false only on an exception.
		/// </summary>
		public bool RequestUpdateComment(int mediaId, int commentId, string comment)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("vid", string.Empty + mediaId);
			variables.Add("comid", string.Empty + commentId);
			variables.Add("method", "update");
			this.AddKeyVariable(variables, false);
			variables.Add("text", DataManager.EncodeToBase64(comment));
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/comments/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Deletes a comment; the reply is only logged, so the result is false only on an
		/// exception.
		/// </summary>
		public bool RequestDeleteComment(int mediaId, int commentId)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);
			variables.Add("vid", string.Empty + mediaId);
			variables.Add("comid", string.Empty + commentId);
			variables.Add("method", "delete");
			this.AddKeyVariable(variables, false);
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/comments/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		#endregion

		#region Import methods

		/// <summary>
		/// Selects which people list RequestPeople asks for.
		/// </summary>
		enum People
		{
            Personnel,
            Pupils
		}

        /// <summary>
        /// Lists people for a channel import. Personnel sends method listpersonal; Pupils sends the
        /// class and inst fields with no method. The reply's output holds the list under personel
        /// or pupils. A non-null errors entry becomes Error as text; an exception gives its message
        /// and an empty list.
        /// </summary>
        PeopleResult RequestPeople(int channelId, string classId, string institutionId, People people)
        {
            SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
            variables.Add("uid", this.CurrentLogin.UserId.ToString());
            variables.Add("token", this.CurrentLogin.Token);
            variables.Add("token_secret", this.CurrentLogin.TokenSecret);
            variables.Add("gid", channelId.ToString());
			switch (people)
			{
				case People.Personnel:
					variables.Add("method", "listpersonal");
					break;
				case People.Pupils:
					variables.Add("class", classId);
					variables.Add("inst", institutionId);
					break;
			}

            this.AddKeyVariable(variables, false);
            PeopleResult result = new PeopleResult();
            result.Error = string.Empty;
            result.People = new List<Person>();
            try
            {
                HttpWebRequest request = this.CreateWebRequest(
                    "http://www.videoportal.example/api/user/import/", variables);
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            var jsonResult = Json.JsonValue.Load(reader);
                            this.DebugMessage("RequestPeople - " + jsonResult.ToString());
                            // Only a null errors value counts as no error; anything else is
                            // returned as text.
                            var errors = jsonResult["errors"];

                            if (errors == null)
                            {
                                var output = jsonResult["output"];

								switch (people)
								{
									case People.Personnel:
										result.People = this.ParsePersons(output["personel"]);
										break;
									case People.Pupils:
										result.People = this.ParsePersons(output["pupils"]);
										break;
								}
                            }
                            else
                            {
                                result.Error = errors.ToString();
                                this.DebugMessage(errors.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
                result.Error = ex.Message + " - " + ex.StackTrace;
                result.People = new List<Person>();
            }
            return result;
        }

        /// <summary>
        /// Adds to a channel: with no userId the whole class at the institution is added through
        /// method addclass; with a userId that one user is added through adduser and useruni. Each
        /// entry of output.added records a user id and whether it was added.
        /// </summary>
        AddResult RequestAddToChannel(int channelId, string className, string institutionId, string userId)
        {
            SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
            variables.Add("uid", this.CurrentLogin.UserId.ToString());
            variables.Add("token", this.CurrentLogin.Token);
            variables.Add("token_secret", this.CurrentLogin.TokenSecret);
            variables.Add("gid", channelId.ToString());
            variables.Add("class", className);
            variables.Add("inst", institutionId);
			if (string.IsNullOrEmpty(userId))
			{
				variables.Add("method", "addclass");
			}
			else
			{
				variables.Add("useruni", userId);
				variables.Add("method", "adduser");
			}


            this.AddKeyVariable(variables, false);
            AddResult result = new AddResult();
            result.Error = string.Empty;
            result.Added = new List<Add>();
            try
            {
                HttpWebRequest request = this.CreateWebRequest(
                    "http://www.videoportal.example/api/user/import/", variables);
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            var jsonResult = Json.JsonValue.Load(reader);
                            this.DebugMessage("RequestAddToChannel - " + jsonResult.ToString());
                            var errors = jsonResult["errors"];

                            if (errors == null)
                            {
                                var output = jsonResult["output"];
                                var added = output["added"];

                                foreach (var add in (Json.JsonArray)added)
                                {
                                    Add entry = new Add();
                                    entry.UserId = (string)add["brugerid"];
                                    entry.Added = (bool)add["added"];
                                    result.Added.Add(entry);
                                }
                            }
                            else
                            {
                                result.Error = errors.ToString();
                                this.DebugMessage(errors.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
                result.Error = ex.Message + " - " + ex.StackTrace;
            }
            return result;
        }

		/// <summary>
		/// Each entry supplies Navn, Brugerid and allowsendmail; a failing read throws to the
		/// calling request's catch.
		/// </summary>
		List<Person> ParsePersons(Json.JsonValue persons)
		{
			List<Person> people = new List<Person>();
			foreach (var pers in (Json.JsonArray)persons)
			{
				Person person = new Person();
				person.Name = (string)pers["Navn"];
				person.UserId = (string)pers["Brugerid"];
				person.AllowSendMail = (int)pers["allowsendmail"];
				people.Add(person);
			}
			return people;
		}

		/// <summary>
		/// Convenience overload that takes the channel id from a channel creation result.
		/// </summary>
		public InstitutionClassResult RequestInstitutionClasses(CreateChannelResult channel, string institutionId = null) {
			return this.RequestInstitutionClasses (channel.ChannelId, institutionId);
		}

        /// <summary>
        /// Lists import sources for a channel. When output contains classes, one institution is
        /// recorded, read from output.institutions as a single string when no institutionId was
        /// given or taken from the given id, and every class points to it. Without classes,
        /// output.institutions is read as an array of id and name pairs. Errors become text in
        /// Error; an exception also empties both lists.
        /// </summary>
        public InstitutionClassResult RequestInstitutionClasses(int channelId, string institutionId = null)
        {
            SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
            variables.Add("uid", this.CurrentLogin.UserId.ToString());
            variables.Add("token", this.CurrentLogin.Token);
            variables.Add("token_secret", this.CurrentLogin.TokenSecret);
            variables.Add("gid", channelId.ToString());

            if (!string.IsNullOrEmpty(institutionId))
            {
                variables.Add("inst", institutionId);
            }

            this.AddKeyVariable(variables, false);
            InstitutionClassResult result = new InstitutionClassResult();
            result.Error = string.Empty;
            result.Classes = new List<Class>();
            result.Institutions = new List<Institution>();
            try
            {
                HttpWebRequest request = this.CreateWebRequest(
                    "http://www.videoportal.example/api/user/import/", variables);
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            var jsonResult = Json.JsonValue.Load(reader);
                            this.DebugMessage("RequestInstitutionClasses - " + jsonResult.ToString());
                            var errors = jsonResult["errors"];

                            if (errors == null)
                            {
                                var output = jsonResult["output"];
                                if (output.ContainsKey("classes"))
                                {
                                    if (string.IsNullOrEmpty(institutionId))
                                    {
                                        Institution ins = new Institution();
                                        ins.Id = (string)output["institutions"];
                                        ins.Name = string.Empty;
                                        result.Institutions.Add(ins);
                                    }
                                    else
                                    {
                                        Institution ins = new Institution();
                                        ins.Id = institutionId;
                                        ins.Name = string.Empty;
                                        result.Institutions.Add(ins);
                                    }
                                    var classes = output["classes"];
                                    foreach (var cl in (Json.JsonArray)classes)
                                    {
                                        Class clas = new Class();
                                        clas.Name = (string)cl["name"];
                                        clas.Institution = result.Institutions[0];
                                        result.Classes.Add(clas);
                                    }
                                }
                                else
                                {
                                    var institutions = output["institutions"];
                                    foreach (var ins in (Json.JsonArray)institutions)
                                    {
                                        Institution institution = new Institution();
                                        institution.Id = (string)ins["id"];
                                        institution.Name = (string)ins["name"];
                                        result.Institutions.Add(institution);
                                    }
                                }
                            }
                            else
                            {
                                result.Error = errors.ToString();
                                this.DebugMessage(errors.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
                result.Error = ex.Message + " - " + ex.StackTrace;
                result.Classes = new List<Class>();
                result.Institutions = new List<Institution>();
            }
            return result;
        }

		/// <summary>
		/// The class and institution arguments are not sent for Personnel, so empty strings are
		/// passed.
		/// </summary>
		public PeopleResult RequestPersonnel(int channelId)
		{
			return this.RequestPeople (channelId, string.Empty, string.Empty, People.Personnel);
		}

        public PeopleResult RequestPupils(int channelId, string classId, string institutionId)
        {
            return this.RequestPeople(channelId, classId, institutionId, People.Pupils);
        }

		/// <summary>
		/// Adds one user by id; class and inst still go out as empty fields, and the non-empty
		/// userId selects adduser.
		/// </summary>
		public AddResult RequestAddPersonnel(int channelId, string userId)
		{
			return this.RequestAddToChannel (channelId, string.Empty, string.Empty, userId);
		}

		public AddResult RequestAddClass(int channelId, string className, string institutionId)
        {
			return this.RequestAddToChannel (channelId, className, institutionId, string.Empty);
        }

        public AddResult RequestAddPupil(int channelId, string userId)
        {
            // Sends exactly the same fields as RequestAddPersonnel.
            return this.RequestAddToChannel(channelId, string.Empty, string.Empty, userId);
        }

		/// <summary>
		/// Looks a user name up through an XML endpoint rather than the signed JSON API. For each
		/// UNILOGIN, Navn or Brugerid start element the next node's trimmed text is taken; UNILOGIN
		/// and Brugerid both fill UserId, so whichever comes last wins. An empty Person means
		/// nothing was found or an exception was caught.
		/// </summary>
		public Person RequestUserNameExists(string userName)
		{
			Person person = new Person();
			try
			{
				using (var reader = System.Xml.XmlReader.Create("http://www.videoportal.example/api_unilogin.php?getinfo=1&username=" + userName))
				{
				while (reader.Read())
				{
					if (reader.IsStartElement())
					{
						switch(reader.Name)
						{
							case "UNILOGIN":
								this.DebugMessage("Start <UNILOGIN> element.");
								if (reader.Read())
								{
									this.DebugMessage("  UNILOGIN node: " + reader.Value.Trim());
									person.UserId = reader.Value.Trim();
								}
								break;
							case "Navn":
								this.DebugMessage("Start <Navn> element.");
								if (reader.Read())
								{
									this.DebugMessage("  Navn node: " + reader.Value.Trim());
									person.Name = reader.Value.Trim();
								}
								break;
							case "Brugerid":
								this.DebugMessage("Start <Brugerid> element.");
								if (reader.Read())
								{
									this.DebugMessage("  Brugerid node: " + reader.Value.Trim());
									person.UserId = reader.Value.Trim();
								}
								break;
						}
					}
				}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				person = new Person();
			}

			return person;
		}

		#endregion

		#region PushNotification methods

		/// <summary>
		/// notifyme requests use their own signature, MD5 of timestamp, partner name and shared key
		/// only, instead of every field. Because key is already present, CreateWebRequest does not
		/// sign again, so uid, token, method and paging are outside the hash. A groupId above -1
		/// lists one group's notifications, otherwise all. Success needs a notifications object
		/// with a data array.
		/// </summary>
		Response<PushNotificationResult> RequestPushNotifications(int groupId, int page, int results)
		{
			Response<PushNotificationResult> response = new Response<PushNotificationResult>();
			response.Data = new PushNotificationResult();
			response.Data.Notifications = new List<PushNotification>();
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
			variables.Add("timestamp", unixTimeStamp.ToString());
			variables.Add("partner", this.mPartnerName);

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				// Example: timestamp 100 and partner p hash the string 100p followed by the shared
				// key.
				string fullStringBeforeMD5 = unixTimeStamp.ToString() + this.mPartnerName + this.mSharedKey;
				string key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
								)
				))
					.Replace("-", String.Empty)
					.ToLower();
				variables.Add("key", key);
			}

			variables.Add("mode", "json");
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			if (groupId > -1)
			{
				variables.Add("method", "listgroup");
				variables.Add("gid", groupId.ToString());
			}
			else
			{
				variables.Add("method", "list");
			}
			variables.Add("page", "" + page);
			variables.Add("result", "" + results);


			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/notifyme/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
					{
						if (webResponse.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage("RequestPushNotifications - " + jsonResult.ToString());
								if (jsonResult.ContainsKey("notifications"))
								{
									var notifications = jsonResult["notifications"];
									if (notifications != null)
									{
										// total_pages, page, unread and total are read directly; a
										// failing read throws and the catch returns null Data.
										response.Data.TotalPages = (int)notifications["total_pages"];
										response.Data.Page = (int)notifications["page"];
										response.Data.Unread = (int)notifications["unread"];
										response.Data.Total = (int)notifications["total"];

										if (notifications.ContainsKey("data"))
										{
											var dataValue = notifications["data"];
											if (dataValue != null
												&& dataValue.JsonType == Json.JsonType.Array)
											{
												foreach (var jentry in (Json.JsonArray)dataValue)
												{
													var notification = new PushNotification();
													notification.Id = (int)jentry["nid"];
													notification.Title = (string)jentry["title"];
													notification.Short = (string)jentry["short"];
													notification.Body = (string)jentry["body"];

													// Type codes map to NotificationType; any
													// unrecognised code is treated as Alert.
													string type = (string)jentry["type"];
													if (type == "convert")
													{
														notification.Type = PushNotification.NotificationType.Convert;
													}
													else if (type == "n_alert")
													{
														notification.Type = PushNotification.NotificationType.Alert;
													}
													else if (type == "mail")
													{
														notification.Type = PushNotification.NotificationType.Mail;
													}
													else if (type == "n_comment")
													{
														notification.Type = PushNotification.NotificationType.Comment;
													}
													else if (type == "n_group")
													{
														notification.Type = PushNotification.NotificationType.Group;
													}
													else if (type == "n_media_group")
													{
														notification.Type = PushNotification.NotificationType.MediaGroup;
													}
													else
													{
														notification.Type = PushNotification.NotificationType.Alert;
													}

													// created and read are Unix seconds read as long;
													// TicksCreated keeps the raw seconds.
													notification.TicksCreated = (long)jentry["created"];
													notification.Created = DateUtils.UnixTimeStampToDateTime(notification.TicksCreated);
													notification.Read = DateUtils.UnixTimeStampToDateTime((long)jentry["read"]);
													notification.Url = (string)jentry["url"];
													notification.IDSet = (string)jentry["IDset"];

													response.Data.Notifications.Add(notification);
												}

												response.Success = true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				response.Data = null;
				response.Success = false;
				response.Message = ex.Message + " - " + ex.StackTrace;
			}
			return response;
		}

		public Response<PushNotificationResult> RequestGetPushNotificationsForGroup(int groupId, int page, int results = 10)
		{
			return this.RequestPushNotifications(groupId, page, results);
		}

		public Response<PushNotificationResult> RequestGetPushNotifications(int page, int results = 10)
		{
			return this.RequestPushNotifications(-1, page, results);
		}

		/// <summary>
		/// Fetches one notification by nid with method=single. If data holds several entries the
		/// last one wins; with none a blank PushNotification is returned, and null means an
		/// exception was caught.
		/// </summary>
		public PushNotification RequestGetSinglePushNotification(int notificationId)
		{
			PushNotification notification = new PushNotification();
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
			variables.Add("timestamp", unixTimeStamp.ToString());
			variables.Add("partner", this.mPartnerName);

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				string fullStringBeforeMD5 = unixTimeStamp.ToString() + this.mPartnerName + this.mSharedKey;
				string key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
								)
				))
					.Replace("-", String.Empty)
					.ToLower();
				variables.Add("key", key);
			}

			variables.Add("mode", "json");
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			variables.Add("method", "single");
			variables.Add("nid", string.Empty + notificationId);

			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/notifyme/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
					{
						if (webResponse == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (webResponse.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
								if (jsonResult.ContainsKey("notifications"))
								{
									var notifications = jsonResult["notifications"];
									if (notifications != null 
										&& notifications.ContainsKey("data"))
									{
										var dataValue = notifications["data"];
										if (dataValue != null
											&& dataValue.JsonType == Json.JsonType.Array)
										{
											foreach (var jentry in (Json.JsonArray)dataValue)
											{
												var noti = new PushNotification();
												noti.Id = (int)jentry["nid"];
												noti.Title = (string)jentry["title"];
												noti.Short = (string)jentry["short"];
												noti.Body = (string)jentry["body"];

												string type = (string)jentry["type"];
												if (type == "convert")
												{
													noti.Type = PushNotification.NotificationType.Convert;
												}
												else if (type == "n_alert")
												{
													noti.Type = PushNotification.NotificationType.Alert;
												}
												else if (type == "mail")
												{
													noti.Type = PushNotification.NotificationType.Mail;
												}
												else if (type == "n_comment")
												{
													noti.Type = PushNotification.NotificationType.Comment;
												}
												else if (type == "n_group")
												{
													noti.Type = PushNotification.NotificationType.Group;
												}
												else if (type == "n_media_group")
												{
													noti.Type = PushNotification.NotificationType.MediaGroup;
												}
												else
												{
													noti.Type = PushNotification.NotificationType.Alert;
												}

												// created and read are read as double here, unlike
												// the long reads in RequestPushNotifications.
												noti.Created = DateUtils.UnixTimeStampToDateTime((double)jentry["created"]);
												noti.Read = DateUtils.UnixTimeStampToDateTime((double)jentry["read"]);
												noti.Url = (string)jentry["url"];
												noti.IDSet = (string)jentry["IDset"];
												notification = noti;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				notification = null;
			}
			return notification;
		}

		/// <summary>
		/// Marks all notifications read on the server; the reply is only logged, so the result is
		/// false only on an exception.
		/// </summary>
		public bool RequestReadAllPushNotifications()
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
			variables.Add("timestamp", unixTimeStamp.ToString());
			variables.Add("partner", this.mPartnerName);

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				string fullStringBeforeMD5 = unixTimeStamp.ToString() + this.mPartnerName + this.mSharedKey;
				string key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
								)
				))
					.Replace("-", String.Empty)
					.ToLower();
				variables.Add("key", key);
			}

			variables.Add("mode", "json");
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			variables.Add("method", "readall");

			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/notifyme/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Deletes one notification by nid; the reply is only written to the console, so the result
		/// is false only on an exception.
		/// </summary>
		public bool RequestDeleteNotification(int notificationId)
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
			variables.Add("timestamp", unixTimeStamp.ToString());
			variables.Add("partner", this.mPartnerName);

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				string fullStringBeforeMD5 = unixTimeStamp.ToString() + this.mPartnerName + this.mSharedKey;
				string key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
								)
				))
					.Replace("-", String.Empty)
					.ToLower();
				variables.Add("key", key);
			}

			variables.Add("mode", "json");
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			variables.Add("method", "delete");
			variables.Add("nid", string.Empty + notificationId);

			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/notifyme/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								Console.WriteLine(jsonResult.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Deletes every notification on the server; the result is false only on an exception.
		/// </summary>
		public bool RequestDeleteAllPushNotifications()
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();

			int unixTimeStamp = (int)DateUtils.DateTimeToUnixTimeStamp(DateTime.UtcNow);
			variables.Add("timestamp", unixTimeStamp.ToString());
			variables.Add("partner", this.mPartnerName);

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				string fullStringBeforeMD5 = unixTimeStamp.ToString() + this.mPartnerName + this.mSharedKey;
				string key = BitConverter.ToString(
						md5.ComputeHash(Encoding.Default.GetBytes(fullStringBeforeMD5
								)
				))
					.Replace("-", String.Empty)
					.ToLower();
				variables.Add("key", key);
			}

			variables.Add("mode", "json");
			variables.Add("uid", this.CurrentLogin.UserId.ToString());
			variables.Add("token", this.CurrentLogin.Token);
			variables.Add("token_secret", this.CurrentLogin.TokenSecret);

			variables.Add("method", "deleteall");
			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/notifyme/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage(jsonResult.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Sends the device token kept in Prefs under DeviceToken to the logout endpoint, signed
		/// with the ordinary AddKeyVariable scheme and without user or token fields; false only on
		/// an exception.
		/// </summary>
		public bool RequestLogOutFromPushNotifications()
		{
			bool success = true;
			SortedDictionary<string, string> variables = new SortedDictionary<string, string>();
			string deviceToken = Prefs.GetString("DeviceToken", String.Empty);

			variables.Add("device_token", deviceToken);

			this.AddKeyVariable(variables, false);

			try
			{
				HttpWebRequest request = this.CreateWebRequest(
					"http://www.videoportal.example/api/logout/",
					variables);
				if (request != null)
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response == null)
						{
							Console.WriteLine("### Response == NULL");
						}
						if (response.StatusCode == HttpStatusCode.OK)
						{
							using (StreamReader reader = new StreamReader(response.GetResponseStream()))
							{
								var jsonResult = Json.JsonValue.Load(reader);
								this.DebugMessage("RequestLogOutFromPushNotifications - " + jsonResult.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
				success = false;
			}
			return success;
		}

		#endregion
	}
}
