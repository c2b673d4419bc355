/*
 * Runs HTTP requests asynchronously over HttpURLConnection. performRequest hands the work to the
 * request executor and returns a RequestCancelable at once. The worker thread opens the
 * connection, writes headers and any body, and reads status, body and headers into a
 * NetworkResponse. It then posts either a parsed response or an error to the delivery executor.
 * The caller, the worker and the delivery runnable share only the RequestCancelable, whose
 * volatile flags are polled between blocking steps so that a cancel stops further work and
 * suppresses delivery. IOExceptions and status codes outside 200–299 both become errors that pass
 * through the request's parseNetworkError before delivery.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.io;
using java.net;
using java.util;
using java.util.concurrent;
using Map = java.util.Map;
using IOException = java.io.IOException;
using HttpURLConnection = java.net.HttpURLConnection;
using com.quadazo.apptoolkit.javaish.http.client;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.util;

namespace com.quadazo.apptoolkit.javaish.http.client
{
    /// <summary>
    /// Keeps no per-request state in its fields; each call gets its own RequestCancelable and
    /// runnable, so one instance can run many requests at once as far as its executors allow.
    /// </summary>
    public sealed class JavaishHttpClient : java.lang.Object, HttpClient
    {

	    /// <summary>
	    /// Runs PerformRequestRunnable, so blocking network I/O happens on its threads and not on
	    /// the caller's.
	    /// </summary>
	    private Executor mRequestExecutor;

	    /// <summary>
	    /// Runs the delivery runnables, so the request's deliverResponse and deliverError callbacks
	    /// happen on its threads and not on the network thread.
	    /// </summary>
	    private Executor mDeliveryExecutor;
	    
	    private HttpURLConnectionFactory mConnectionFactory;

	    /// <summary>
	    /// Turns the raw exchange into at most one delivery. A null response means the request was
	    /// canceled or an error was already delivered from the body step, so it returns silently.
	    /// </summary>
	    private  void performRequestInThread (Request request, Map extraRequestHeaders, JavaishHttpClient.RequestCancelable cancel) {

	        NetworkResponse response = null;

	        try {

		        response = performRequestThrowingIOException (request, extraRequestHeaders, cancel);

	        }catch (IOException e) {

		        // Covers connection failures, timeouts and a malformed URL, since
		        // SocketTimeoutException and MalformedURLException are both IOExceptions.
		        HttpClientError networkError = new HttpClientError (e);

		        parseAndDeliverError (request, cancel, networkError);

		        return;
	        }

	        // A cancel that arrives after the exchange finished drops the result without parsing
	        // it.
	        if (cancel.canceled) {
		
		        return;
	        }

	        if (response == null) {
		        return;
	        }

	        int sc = response.statusCode;

	        // Only 2xx counts as success; for example, 304 and 404 both become a ServerError built
	        // from the full response, body included.
	        if (sc < 200 || sc > 299) {

		        ServerError serverError = new ServerError (response);

		        parseAndDeliverError (request, cancel, serverError);

		        return;
	        }

	        // Parsing runs here on the worker thread; only the delivery itself moves to the
	        // delivery executor.
	        Response parsedResponse = request.parseNetworkResponse (response);
            mDeliveryExecutor.execute(new JavaishHttpClient.DeliverResponseRunnable(cancel, parsedResponse, request));
        }
 
        public JavaishHttpClient (Executor requestExecutor, Executor deliveryExecutor, HttpURLConnectionFactory connectionFactory
         ) {
	
	        this.mRequestExecutor = requestExecutor;
	        this.mDeliveryExecutor = deliveryExecutor;
	        this.mConnectionFactory = connectionFactory;
        }

        /// <summary>
        /// Falls back to DefaultHttpURLConnectionFactory for opening connections.
        /// </summary>
        public JavaishHttpClient(Executor requestExecutor, Executor deliveryExecutor): this(requestExecutor, deliveryExecutor, new DefaultHttpURLConnectionFactory()) 
        {
        }

        /// <summary>
        /// Skips when canceled; otherwise lets the request convert the error and queues its
        /// delivery. Called both from the worker's catch and from the body step on
        /// AuthFailureError.
        /// </summary>
        private void parseAndDeliverError(Request request,JavaishHttpClient.RequestCancelable cancel, HttpClientError e) {
	        if (cancel.canceled) {
		        return;
	        }
	        HttpClientError networkError = request.parseNetworkError(e);

            mDeliveryExecutor.execute(new JavaishHttpClient.DeliverErrorRunnable(cancel, request, networkError));
        }

        /// <summary>
        /// Returns at once; the handle starts pending and can cancel the request at any stage until
        /// a delivery runnable clears pending.
        /// </summary>
        public Cancelable performRequest (Request request, Map extraRequestHeaders) {

	        JavaishHttpClient.RequestCancelable cancel = new JavaishHttpClient.RequestCancelable();

            mRequestExecutor.execute(new JavaishHttpClient.PerformRequestRunnable(this, cancel, request, extraRequestHeaders));

	        return cancel;
            
        }

        /// <summary>
        /// Returns null when canceled mid-read and an empty array when there is no stream, so
        /// callers must check cancel before using the result. The stream is closed on every path,
        /// which releases the connection.
        /// </summary>
        private byte[] getResponseBodyFromConnection (java.net.HttpURLConnection conn, JavaishHttpClient.RequestCancelable cancel) 
        {

	        java.io.InputStream inputStream;
            try
            {
                // HttpURLConnection throws here for error statuses, so the error stream is read
                // instead, which lets error bodies reach ServerError.
                inputStream = conn.getInputStream();
            }
            catch (IOException e)
            {
                inputStream = conn.getErrorStream();
            }

            if (inputStream == null)
            {
                // With no stream at all, for example an error status with no body, the result is
                // an empty body rather than null.
                return new byte[0];
            }

            java.io.ByteArrayOutputStream byteArrayOutputStream = new java.io.ByteArrayOutputStream();

	        byte[] b = new byte[1024];
	        int l;

            try
            {
	            // Reads in 1024-byte chunks and checks cancel after each one; a 2500-byte body
	            // takes reads of 1024, 1024 and 452 bytes before -1 ends the loop.
	            while ((l = inputStream.read(b)) != -1) {

		            byteArrayOutputStream.write(b, 0, l);

                    if (cancel.canceled)
                    {
                        // The finally block still closes the stream on this early exit.
                        return null;
                    }
                }
            }
            finally
            {
                inputStream.close();
            }

	        return byteArrayOutputStream.toByteArray ();
        }

        /// <summary>
        /// Performs the blocking exchange. Returns null if canceled at any checkpoint, or if
        /// getting the body failed and an error was already delivered. IOExceptions propagate to
        /// performRequestInThread.
        /// </summary>
        private NetworkResponse performRequestThrowingIOException (Request request, Map extraRequestHeaders, JavaishHttpClient.RequestCancelable cancel) {

	        // Start time for the reported duration, which covers connecting, sending and the full
	        // read.
	        long start = java.lang.System.currentTimeMillis ();

	        URL url = new java.net.URL (request.getUrl());

	        HttpURLConnection httpURLConnection = this.mConnectionFactory.openConnection (url);

            // First of several cancel checkpoints placed between blocking steps.
            if (cancel.canceled)
            {
                return null;
            }

            int timeoutMs = request.getTimeoutMs();

	        // The same value bounds the connect and each read separately, so a slow response can
	        // take longer than timeoutMs in total.
	        httpURLConnection.setConnectTimeout (timeoutMs);
	        httpURLConnection.setReadTimeout (timeoutMs);
	        httpURLConnection.setUseCaches (request.shouldCache ());
	        httpURLConnection.setDoInput (true);

	        int method = request.getMethod ();

	        switch (method) {

		        case Request.Method.GET:
			        httpURLConnection.setRequestMethod ("GET");
			        break;

                case Request.Method.DELETE:
                    httpURLConnection.setRequestMethod("DELETE");
                    break;

                case Request.Method.POST:
			        httpURLConnection.setRequestMethod ("POST");
			        break;

		        case Request.Method.PUT:
			        httpURLConnection.setRequestMethod ("PUT");
			        break;

                case Request.Method.HEAD:
                    httpURLConnection.setRequestMethod("HEAD");
                    break;

                case Request.Method.OPTIONS:
                    httpURLConnection.setRequestMethod("OPTIONS");
                    break;

                case Request.Method.TRACE:
                    httpURLConnection.setRequestMethod("TRACE");
                    break;

                case Request.Method.PATCH:
                    httpURLConnection.setRequestMethod("PATCH");
                    break;

                default:
                    // IllegalArgumentException is not an IOException, so performRequestInThread
                    // does not catch it.
                    throw new IllegalArgumentException ();
                
	        }

	        Map headers = request.getHeaders();

	        if (headers != null) {

                // Request headers are added first and extra headers after, both with
                // addRequestProperty, so a name present in both maps is sent with both values
                // instead of being replaced.
                foreach (Map.Entry header in headers.entrySet())
		        {
			        httpURLConnection.addRequestProperty ((string)header.getKey(), (string)header.getValue());
		        }

	        }

	        if (extraRequestHeaders != null) {
		
                foreach(Map.Entry reqheader in extraRequestHeaders.entrySet())
                {
			        httpURLConnection.addRequestProperty ((string)reqheader.getKey(), (string)reqheader.getValue());
		        }
	        }

	        // POST, PUT and PATCH send a body.
	        if (method == Request.Method.POST || method == Request.Method.PUT || method == Request.Method.PATCH) {
		        byte[] body;
		        try {
                    body = request.getBodyBytes();

                }catch (AuthFailureError e) {

			        // The error is delivered here and null is returned, so performRequestInThread
			        // stops at its null check instead of delivering twice.
			        parseAndDeliverError (request, cancel, e);

                    return null;

                }

                // A null body sends no body and no Content-Type.
                if (body != null) {

			        // setRequestProperty replaces any Content-Type added from the header maps
			        // above.
			        httpURLConnection.setRequestProperty ("Content-Type", request.getBodyContentType());
			        // Must come before getOutputStream, which otherwise throws.
			        httpURLConnection.setDoOutput (true);

			        DataOutputStream dos = new DataOutputStream (httpURLConnection.getOutputStream ());
			        dos.write (body);
			        dos.close ();

		        }
	        }

            if (cancel.canceled)
            {
                return null;
            }

	        // Blocks until the status line arrives, sending the request first if it has not been
	        // sent.
	        int responseCode = httpURLConnection.getResponseCode ();

            if (cancel.canceled)
            {
                return null;
            }

            // HttpURLConnection returns -1 when the response is not valid HTTP; throwing an
            // IOException routes this through the network-error path.
            if (responseCode == -1) {
		        throw new IOException ("could not retrieve status code");
	        }

	        // attempt to read body from the response.
            java.lang.System.@out.println("reading body for request " +request.getUrl());

            byte[] bytes = getResponseBodyFromConnection(httpURLConnection, cancel);
            if (cancel.canceled)
            {
                return null;
            }

            // Case-insensitive ordering makes content-type and Content-Type the same key for later
            // lookups.
            TreeMap caseInsensitiveResponseHeaders = new TreeMap(java.lang.String.CASE_INSENSITIVE_ORDER);

	        foreach(Map.Entry entry in httpURLConnection.getHeaderFields().entrySet())
            {
		        string key = (string)entry.getKey ();
		        // HttpURLConnection lists the status line under a null key; it is not a header, so
		        // it is skipped.
		        if (key == null)
                 {
			        continue;
		        }

		        // Only the first value of a repeated header is kept.
		        caseInsensitiveResponseHeaders.put (key, ((java.util.List) entry.getValue()).get(0));
	        }

	        long duration = java.lang.System.currentTimeMillis () - start;

	        return new NetworkResponse (responseCode, bytes, caseInsensitiveResponseHeaders, false, duration);
        }

        /// <summary>
        /// Runs on the delivery executor; a cancel made between queuing and running still
        /// suppresses the callback.
        /// </summary>
        internal class DeliverErrorRunnable : java.lang.Object, Runnable
        {
            private JavaishHttpClient.RequestCancelable cancel;
            private Request request;
            private HttpClientError error;

            internal DeliverErrorRunnable(JavaishHttpClient.RequestCancelable cancel, Request request, HttpClientError error)
            {
                this.cancel = cancel;
                this.request = request;
                this.error = error;
            }

            public void run()
            {
                if (cancel.canceled) {
                    return;
                }

                // Clearing pending before the callback makes a later cancel() a no-op and lets
                // isPending report completion.
                cancel.pending = false;
                System.Threading.Thread.MemoryBarrier();

                request.deliverError (error);
            }
        }

        internal class DeliverResponseRunnable : java.lang.Object, Runnable
        {
            private JavaishHttpClient.RequestCancelable cancel;
            private Response parsedResponse;
            private Request request;

            internal DeliverResponseRunnable(JavaishHttpClient.RequestCancelable cancel, Response parsedResponse, Request request)
            {
                this.cancel = cancel;
                this.parsedResponse = parsedResponse;
                this.request = request;
            }

            public void run()
            {
                // If client explicitly cancels it, don't deliver it
                if (cancel.canceled) return;
                cancel.pending = false;
                System.Threading.Thread.MemoryBarrier();
                // A 2xx response may still parse into a failure, which is delivered as an error.
                if (parsedResponse.isSuccess())
                {
                    request.deliverResponse(parsedResponse.result);
                }
                else
                {
                    request.deliverError(parsedResponse.clientError);
                }
            }
        }

        internal class PerformRequestRunnable : java.lang.Object, Runnable
        {
            private JavaishHttpClient client;
            private JavaishHttpClient.RequestCancelable cancel;
            private Request request;
            private Map extraRequestHeaders;

            internal PerformRequestRunnable(JavaishHttpClient client, JavaishHttpClient.RequestCancelable cancel, Request request, Map extraRequestHeaders)
            {
                this.client = client;
                this.cancel = cancel;
                this.request = request;
                this.extraRequestHeaders = extraRequestHeaders;
            }

            public void run()
            {
                // if its been canceled before it even started, dont bother without doing any work.
                if (cancel.canceled)
                {
                    return;
                }

                // Everything from connecting to queuing the delivery runs here on the request
                // executor's thread.
                client.performRequestInThread(request, extraRequestHeaders, cancel);
            }
        }

        /// <summary>
        /// Shared by the caller, worker and delivery threads. pending stays true until delivery or
        /// cancel, and canceled becomes true only through cancel().
        /// </summary>
        internal class RequestCancelable : java.lang.Object, Cancelable
        {
            internal volatile bool pending;
            internal volatile bool canceled;

            internal RequestCancelable() {
		    pending = true;
		    canceled = false;
		    System.Threading.Thread.MemoryBarrier ();
	        }

            public bool isPending()
            {
                return pending;
            }
            /// <summary>
            /// Once a delivery has cleared pending, canceling has no effect, so a delivered request
            /// never reports canceled.
            /// </summary>
            public void cancel () {
		        if (pending == false) {
			        return;
		        }
		        pending = false;
		        canceled = true;
		        System.Threading.Thread.MemoryBarrier ();
	        }
        }
    }
}
