/*
 * Exception for warehouse connection failures. It carries the request Url and, when built from a
 * response, the HttpResponseMessage.
 */
using System;
using System.Net.Http;

namespace Warehouse.Services {
	public class WarehouseConnectionException : Exception {
		public Uri Url { get; set; }
		public HttpResponseMessage HttpResponseMessage { get; set; }

		public WarehouseConnectionException() {
		}

		public WarehouseConnectionException (string message, string url, Exception ex) : base (message, ex) {
			// new Uri throws if the string is not a valid absolute URI.
			this.Url = new Uri (url);
		}

		public WarehouseConnectionException (string message, Uri url, Exception ex) : base (message, ex) {
			this.Url = url;
		}

		public WarehouseConnectionException (HttpResponseMessage httpResponseMessage, String message) : base (message) {
			HttpResponseMessage = httpResponseMessage;
			// Stays null if the response or its request is missing.
			Url = httpResponseMessage?.RequestMessage?.RequestUri;
		}
	}
}
