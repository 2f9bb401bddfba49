/*
 * A byte-blob cache stored in a single SQLite table, keyed by a case-insensitive text id. Each row
 * keeps a caller-supplied date and a last-access date. The constructor creates the file and table
 * if they are missing. All queries then share one open connection and one reused command, so each
 * method resets CommandText and Parameters before it runs. Errors are swallowed: lookups report
 * false or -1, and writes report false. Clear rebuilds the file from scratch, and
 * PruneNotAccessedSince removes rows whose access date is older than a cutoff.
 */
using System;
using System.IO;

using Mono.Data.Sqlite;

namespace NorleRio.Shared {
	public class SqliteDataCache : IDisposable {

		private SqliteConnection mConnection;

		/// <summary>
		/// A single command object is reused by every query, so parameters left by one call must be
		/// cleared by the next.
		/// </summary>
		private SqliteCommand mCommand;

		public SqliteDataCache(string filePath) {
			FilePath = filePath;
			InitializeDatabase();
		}

		public string FilePath {
			get;
			private set;
		}

		public void Dispose() {
			ReleaseDatabase();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The connection is released first so the open file can be deleted. Reinitializing runs
		/// even if the delete failed, and then it reopens the old file.
		/// </summary>
		public void Clear() {
			try {
				ReleaseDatabase();
				File.Delete(FilePath);
			}
			catch (Exception) {
			}
			InitializeDatabase();
		}

		/// <summary>
		/// Does nothing when initialization left no command.
		/// </summary>
		public void PruneNotAccessedSince(DateTime sinceDate) {
			if (mCommand != null) {
				try {
					mCommand.CommandText = "DELETE FROM Cache WHERE AccessDate<@date";
					mCommand.Parameters.Clear();
					mCommand.Parameters.AddWithValue("@date", sinceDate);
					mCommand.ExecuteNonQuery();
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Returns true only once the Cache table is known to exist.
		/// </summary>
		private bool InitializeDatabase() {
			try {
				var csb = new SqliteConnectionStringBuilder();
				csb.DataSource = FilePath;
				if (!File.Exists(FilePath)) {
					SqliteConnection.CreateFile(FilePath);
				}
				if (File.Exists(FilePath)) {
					mConnection = new SqliteConnection(csb.ConnectionString);
					mCommand = mConnection.CreateCommand();
					mCommand.CommandType = System.Data.CommandType.Text;
					mConnection.Open();
					// NOCASE makes "Abc" and "abc" the same key; the dates are stored as REAL
					// values.
					mCommand.CommandText = "CREATE TABLE IF NOT EXISTS Cache (Id TEXT PRIMARY KEY COLLATE NOCASE, AccessDate REAL, Date REAL, Bytes BLOB)";
					mCommand.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception) {
			}
			return false;
		}

		private void ReleaseDatabase() {
			if (mCommand != null) {
				mCommand.Dispose();
				mCommand = null;
			}
			if (mConnection != null) {
				if (mConnection.State != System.Data.ConnectionState.Closed) {
					mConnection.Close();
				}
				mConnection.Dispose();
				mConnection = null;
			}
		}

		public long GetFileSize() {
			var info = new FileInfo(FilePath);
			return (info != null ? info.Length : 0);
		}

		public int GetCount() {
			// -1 signals a failed query, which keeps it distinct from an empty cache's 0.
			int count = -1;
			try {
				mCommand.Parameters.Clear();
				mCommand.CommandText = "SELECT COUNT(*) FROM Cache";
				count = Convert.ToInt32(mCommand.ExecuteScalar());
				return count;
			}
			catch (Exception) {
			}
			return count;
		}

		public bool Get(string id, out DateTime date) {
			// Now is only a placeholder when no row matches, so callers must check the return
			// value.
			date = DateTime.Now;
			try {
				mCommand.CommandText = "SELECT Date FROM Cache WHERE Id=@id";
				mCommand.Parameters.Clear();
				mCommand.Parameters.AddWithValue("@id", id);
				using (var dataReader = mCommand.ExecuteReader()) {
					if (dataReader.Read()) {
						date = dataReader.GetDateTime(0);
						return true;
					}
				}
			}
			catch (Exception) {
			}
			return false;
		}

		/// <summary>
		/// The access date is refreshed at most once per 24 hours of reads. For example, a row last
		/// touched 30 hours ago is updated to now, while one touched 5 hours ago is left alone,
		/// which saves a write on every hit.
		/// </summary>
		public bool Get(string id, out DateTime date, out byte[] bytes) {
			bytes = null;
			date = DateTime.Now;
			try {
				mCommand.CommandText = "SELECT AccessDate,Date,Bytes FROM Cache WHERE Id=@id";
				mCommand.Parameters.Clear();
				mCommand.Parameters.AddWithValue("@id", id);
				DateTime accessDate = DateTime.Now;
				using (var dataReader = mCommand.ExecuteReader()) {
					if (dataReader.Read()) {
						accessDate = dataReader.GetDateTime(0);
						date = dataReader.GetDateTime(1);
						bytes = (byte[])dataReader["Bytes"];
					}
				}
				if (bytes != null && (DateTime.UtcNow - accessDate).TotalHours > 24.0) {
					mCommand.CommandText = "UPDATE Cache SET AccessDate=@accessdate WHERE Id=@id";
					mCommand.Parameters.Clear();
					mCommand.Parameters.AddWithValue("@id", id);
					mCommand.Parameters.AddWithValue("@accessdate", DateTime.UtcNow);
					mCommand.ExecuteNonQuery();
				}
			}
			catch (Exception) {
			}
			// True whenever a row's bytes were read, even if the access-date update then failed.
			return (bytes != null);
		}

		/// <summary>
		/// INSERT OR REPLACE overwrites any row with the same id, compared case-insensitively, and
		/// resets its access date to now.
		/// </summary>
		public bool Put(string id, DateTime date, byte[] bytes) {
			try {
				mCommand.CommandText = "INSERT OR REPLACE INTO Cache (Id,AccessDate,Date,Bytes) VALUES (@id,@accessdate,@date,@bytes)";
				mCommand.Parameters.Clear();
				mCommand.Parameters.AddWithValue("@id", id);
				mCommand.Parameters.AddWithValue("@accessdate", DateTime.UtcNow);
				mCommand.Parameters.AddWithValue("@date", date);
				mCommand.Parameters.AddWithValue("@bytes", bytes);
				if (mCommand.ExecuteNonQuery() > 0) {
					return true;
				}
			}
			catch (Exception) {
			}
			return false;
		}
	}
}
