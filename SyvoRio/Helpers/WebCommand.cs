/*
 * Sends commands to one service endpoint by asynchronous POST and passes each outcome to the
 * caller's callback inside a WebResult, which holds back the value or the error until ReadResult
 * is called. Every request carries the session headers from AddSecurityHeader, then a leading byte
 * that differs per method (1 for reader, 0 for non-query, 2 for scalar), then the encrypted
 * command text. Responses are decoded with WebReader. An error string of "401" raises
 * NotAuthorizedException, and other error strings reach the caller through the callback, after one
 * retry in the scalar case. When IsSynchronizedWithDispatcher is true, callbacks are queued to the
 * UI dispatcher; otherwise they run on the response thread.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Text;

namespace SyvoRio.Helpers
{
	public sealed class WebCommand
	{
		private string _commandText;
		private string _uniqueCommandText;
		private bool _isSynchronizedWithDispatcher;
		/// <summary>
		/// Built once for the type from the root URL, so every command of every instance posts to
		/// the same address.
		/// </summary>
		private static readonly string ServiceUri = SyvoRioUrl.RootUrl + "/i.aspx";
		readonly IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

		public WebCommand()
		{
			// Callbacks are marshalled to the UI dispatcher unless the caller turns this off.
			IsSynchronizedWithDispatcher = true;
		}

		private void AddSecurityHeader(WebRequest r)
		{
			// A header is set only when its token value is non-empty, so a request made without a
			// session goes out with neither header.
			if (!String.IsNullOrEmpty(SessionToken.AccessToken)) r.Headers["access_token"] = SessionToken.AccessToken;
			if (!String.IsNullOrEmpty(SessionToken.PrivateKey)) r.Headers["private_key"] = SessionToken.PrivateKey;
		}

		public void ExecuteReader(Action<WebResult<WebReader>> callback)
		{
			var r = WebRequest.Create(ServiceUri);
			r.Method = "POST";
			r.ContentType = "application/x-www-form-urlencoded";
			AddSecurityHeader(r);
			// CommandText is read and encrypted only when the request stream is ready, so changing
			// it right after this call can change what is sent.
			r.BeginGetRequestStream(ar1 =>
			{
				using (var stream = r.EndGetRequestStream(ar1))
				using (var sw = new StreamWriter(stream, Encoding.UTF8))
				{
					// The marker byte goes straight onto the stream while the StreamWriter still
					// buffers its text, and that text is flushed on dispose, so the byte comes
					// first.
					stream.WriteByte(1);
					sw.Write(Encryption.Encrypt(CommandText));
				}
				r.BeginGetResponse(ar2 =>
				{
					var reader = new WebReader(r.EndGetResponse(ar2));
					var err = reader.Exception;
					if (err == "")
					{
						// The reader is already built, so ReadResult just returns it.
						Action f = () => callback(new WebResult<WebReader>(() => reader));
						// The flag is read when the response arrives, not when the command was
						// started.
						if (IsSynchronizedWithDispatcher) Deployment.Current.Dispatcher.BeginInvoke(f);
						else f();
					}
					else
					{
						if (err == "401") throw new NotAuthorizedException();
						Action g = () => callback(new WebResult<WebReader>(() => { throw new WebException(err); }));
						if (IsSynchronizedWithDispatcher) Deployment.Current.Dispatcher.BeginInvoke(g);
						else g();
					}
				}, null);
			}, null);
		}

		public void ExecuteNonQuery(Action<WebResult<Int32>> callback = null)
		{
			var r = WebRequest.Create(ServiceUri);
			r.Method = "POST";
			AddSecurityHeader(r);
			r.BeginGetRequestStream(ar1 =>
			{
				using (var sw = new StreamWriter(r.EndGetRequestStream(ar1), Encoding.UTF8))
				{
					sw.BaseStream.WriteByte(0);
					sw.Write(Encryption.Encrypt(CommandText));
				}
				r.BeginGetResponse(ar2 =>
				{
					Action f = () =>
					{
						// EndGetResponse runs inside the provider, so transport errors surface
						// only when the caller calls ReadResult. For example, an empty exception
						// and a count of 3 make ReadResult return 3, "401" throws
						// NotAuthorizedException, and any other string throws a WebException
						// carrying that text.
						WebResult<Int32> wr = new WebResult<Int32>(() =>
						{
							var result = WebReader.ReadNonQuery(r.EndGetResponse(ar2));
							if (result.exception == "") return result.count;
							if (result.exception == "401") throw new NotAuthorizedException();
							throw new WebException(result.exception);
						});
						if (callback != null) callback(wr);
					};
					if (IsSynchronizedWithDispatcher) Deployment.Current.Dispatcher.BeginInvoke(f);
					else f();
				}, null);
			}, null);
		}

		void InternalExecuteScalar(Action<WebResult<Object>> callback, String commandText, bool firstPass = true)
		{
			var r = WebRequest.Create(ServiceUri);
			r.Method = "POST";
			AddSecurityHeader(r);
			r.BeginGetRequestStream(ar1 =>
			{
				using (var sw = new StreamWriter(r.EndGetRequestStream(ar1), Encoding.UTF8))
				{
					sw.BaseStream.WriteByte(2);
					sw.Write(commandText);
				}
				r.BeginGetResponse(ar2 =>
				{
					Action f = () =>
					{
						WebResponse response;
						try { response = r.EndGetResponse(ar2); }
						catch (WebException e) { if (callback != null) callback(new WebResult<Object>(() => { throw e; })); return; }
						// The scalar is read lazily from this reader, so the callback must call
						// ReadResult before returning, because the reader is disposed when this
						// block ends.
						using (var reader = new BinaryReader(response.GetResponseStream(), Encoding.UTF8))
						{
							var err = WebReader.ReadException(reader);
							if (err == "")
								callback(new WebResult<Object>(() => WebReader.ReadScalar(reader)));
							else
							{
								if (err == "401") throw new NotAuthorizedException();
								// On the first failure the request is sent once more with
								// UniqueCommandText, encrypted at retry time. A second failure
								// gives the callback null instead of a WebResult.
								if (firstPass)
									InternalExecuteScalar(callback, Encryption.Encrypt(UniqueCommandText), false);
								else
								{
									if (callback != null)
										callback(null);
								}
							}
						}
					};
					if (IsSynchronizedWithDispatcher) Deployment.Current.Dispatcher.BeginInvoke(f);
					else f();
				}, null);
			}, null);
		}

		public void ExecuteScalar(Action<WebResult<Object>> callback)
		{
			InternalExecuteScalar(callback, Encryption.Encrypt(CommandText), true);
		}

		/// <summary>
		/// Same flow as the overload above, but param is handed back unchanged with every callback
		/// so one handler can tell its requests apart.
		/// </summary>
		void InternalExecuteScalar(Object param, Action<Object, WebResult<Object>> callback, String commandText, bool firstPass = true)
		{
			var r = WebRequest.Create(ServiceUri);
			r.Method = "POST";
			AddSecurityHeader(r);
			r.BeginGetRequestStream(ar1 =>
			{
				using (var sw = new StreamWriter(r.EndGetRequestStream(ar1), Encoding.UTF8))
				{
					sw.BaseStream.WriteByte(2);
					sw.Write(commandText);
				}
				r.BeginGetResponse(ar2 =>
				{
					Action f = () =>
					{
						WebResponse response;
						try { response = r.EndGetResponse(ar2); }
						catch (WebException e) { if (callback != null) callback(param, new WebResult<Object>(() => { throw e; })); return; }
						using (var reader = new BinaryReader(response.GetResponseStream(), Encoding.UTF8))
						{
							var err = WebReader.ReadException(reader);
							if (err == "")
								callback(param, new WebResult<Object>(() => WebReader.ReadScalar(reader)));
							else
							{
								if (err == "401") throw new NotAuthorizedException();
								if (firstPass)
									InternalExecuteScalar(param, callback, Encryption.Encrypt(UniqueCommandText), false);
								else
								{
									if (callback != null)
										callback(param, null);
								}
							}
						}
					};
					if (IsSynchronizedWithDispatcher) Deployment.Current.Dispatcher.BeginInvoke(f);
					else f();
				}, null);
			}, null);
		}

		public void ExecuteScalar(Object param, Action<Object, WebResult<Object>> callback)
		{
			InternalExecuteScalar(param, callback, Encryption.Encrypt(CommandText), true);
		}

		public String CommandText
		{
			get { return _commandText; }
			set { _commandText = value; }
		}

		public String UniqueCommandText
		{
			get { return _uniqueCommandText; }
			set { _uniqueCommandText = value; }
		}

		public bool IsSynchronizedWithDispatcher
		{
			get { return _isSynchronizedWithDispatcher; }
			set { _isSynchronizedWithDispatcher = value; }
		}
	}

	/// <summary>
	/// Wraps a lazily computed result; the provider runs at most once and its value is cached.
	/// </summary>
	public sealed class WebResult<T>
	{
		T _result;
		Func<T> _resultProvider;

		public WebResult(Func<T> resultProvider)
		{
			_resultProvider = resultProvider;
		}

		public T ReadResult()
		{
			Func<T> resultProvider = _resultProvider;
			if (resultProvider != null)
			{
				// The provider is cleared before it runs. If it throws, a later ReadResult returns
				// default(T), such as 0 for Int32, instead of throwing again.
				_resultProvider = null;
				_result = resultProvider();
			}
			return _result;
		}
	}
}
