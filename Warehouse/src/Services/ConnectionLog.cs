/*
 * Keeps a process-wide table of request start times, keyed by generated request ids, so that the
 * elapsed time of each request can be measured. It also trims colon-separated action strings down
 * to their last segment. SaveStartDateTime records a start time and hands back its id, and
 * GetElapsedDownloadSeconds later consumes that entry.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;

namespace Warehouse.Services {
	public class ConnectionLog {
		static readonly string category;
		/// <summary>
		/// Shared by all threads. An entry is added when timing starts and removed when its elapsed
		/// time is read.
		/// </summary>
		static readonly ConcurrentDictionary<string, DateTime> _startDateTimes;
		static ConnectionLog () {
			category = "ConnectionLog";
			_startDateTimes = new ConcurrentDictionary<string, DateTime> ();
		}
		public static String StartDownload (string url, string serviceName)
		{
			return null;
		}
		public static void EndDownload (string url, string serviceName, string requestId, HttpResponseMessage response)
		{
		}
		public static void DownloadError (string url, string serviceName, string requestId, Exception ex)
		{
		}
		public static void DownloadError (string url, string serviceName, string requestId, HttpResponseMessage response)
		{
		}
		public static String StartWebServiceCall (string url, String action)
		{
			return null;
		}
		public static void WebServiceFinished (string url, string action, string requestId, HttpResponseMessage response)
		{
		}
		public static void WebServiceError (string url, string action, string requestId, Exception ex)
		{
		}
		public static void WebServiceError (string url, string action, string requestId, HttpResponseMessage response)
		{
		}
		static String SaveStartDateTime ()
		{
			var requestId = Guid.NewGuid ().ToString ();
			if (_startDateTimes.ContainsKey (requestId)) {
				_startDateTimes.TryRemove (requestId, out _);
			}
			// DateTime.Now is local time, and GetElapsedDownloadSeconds subtracts using the same
			// clock.
			_startDateTimes.TryAdd (requestId, DateTime.Now);
			return requestId;
		}
		static int GetElapsedDownloadSeconds (string requestId)
		{
			// TryRemove both reads and deletes the entry, so an unknown id, or a second call with
			// the same id, yields -1.
			if (!_startDateTimes.TryRemove (requestId, out DateTime startDateTime)) {
				return -1;
			}

			// The cast truncates, so 2.9 seconds gives 2.
			return (int)(DateTime.Now - startDateTime).TotalSeconds;
		}
		static string GetShortActionName (string action)
		{
			// For "urn:svc:GetItems" the last colon is at index 7, so startIndex is 8 and
			// "GetItems" is returned. With no colon, LastIndexOf gives -1, startIndex becomes 0,
			// and the whole string is returned.
			var startIndex = action.LastIndexOf (":") + 1;
			if (startIndex > 0) {
				return action.Substring (startIndex, action.Length - startIndex);
			}
			return action;
		}
	}
}
