/*
 * Supplies HTTP connections by having the given URL open its own connection and casting the
 * result.
 */
using System;
using System.Runtime.CompilerServices;
using com.quadazo.apptoolkit.javaish.http.client;
using IKVM.Attributes;
using java.lang;
using java.net;

namespace com.quadazo.apptoolkit.javaish.http.client
{
	public sealed class DefaultHttpURLConnectionFactory : global::java.lang.Object, HttpURLConnectionFactory
	{
		[LineNumberTable(7)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DefaultHttpURLConnectionFactory()
		{
		}

		[LineNumberTable(10)]
		[Throws(new string[] { "java.io.IOException" })]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HttpURLConnection openConnection(URL urlObject)
		{
			// The cast throws ClassCastException when the URL's scheme yields a non-HTTP
			// connection, such as a file URL.
			return (HttpURLConnection)urlObject.openConnection();
		}
	}
}
