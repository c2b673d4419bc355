/*
 * Describes an uncached GET whose reply is a JSON object with an "ids" member holding an array of
 * integers, and turns that body into a set of those integers. parseNetworkResponse decodes the
 * body and wraps JSON or I/O exceptions as a ParseError error response. For a successful result,
 * deliverResponse passes the set on to the listener given at construction. The error listener is
 * handed to the base request instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IKVM.Attributes;
using IKVM.Runtime;

namespace com.quadazo.apptoolkit.shared.mail
{
	[Signature("Lcom/quadazo/apptoolkit/shared/webapi/ApiRequest<Ljava/util/Set<Ljava/lang/Integer;>;>;")]
	public sealed class MessageIdSetRequest : global::com.quadazo.apptoolkit.shared.webapi.ApiRequest
	{
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		[Signature("Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/util/Set<Ljava/lang/Integer;>;>;")]
		private global::com.quadazo.apptoolkit.shared.http.client.Response.Listener mListener;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 164, 107, 104, 103
		})]
		[Signature("(Ljava/lang/String;Lcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/util/Set<Ljava/lang/Integer;>;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		public MessageIdSetRequest(string url, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener)
			: base(global::com.quadazo.apptoolkit.shared.http.client.Request.Method.GET, url, errorListener)
		{
			setShouldCache(false);
			mListener = listener;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			6, 110
		})]
		[Signature("(Ljava/util/Set<Ljava/lang/Integer;>;)V")]
		public void deliverResponse(global::java.util.Set response)
		{
			mListener.onResponse(response);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]
		{
			159, 172, 113, 102, 102,
			104, 103, 109, 102, 104,
			148, 136, 134, 98, 102,
			127, 13, 98, 109, 98
		})]
		[Signature("(Lcom/quadazo/apptoolkit/shared/http/client/NetworkResponse;)Lcom/quadazo/apptoolkit/shared/http/client/Response<Ljava/util/Set<Ljava/lang/Integer;>;>;")]
		public override global::com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(global::com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
		{
			try
			{
				global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader.initEscapes();
				global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader reader = new global::com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader(response.getBodyString());
				// Duplicate ids in the array collapse into one entry. An object without "ids"
				// yields an empty set, which MailChecker treats as no new mail.
				global::java.util.HashSet ids = new global::java.util.HashSet();
				reader.beginObject();
				while (reader.hasNext())
				{
					// Member order doesn't matter: "ids" is recognised wherever it appears and
					// every other member is passed over with skipValue.
					string name = reader.nextName();
					if (global::java.lang.String.instancehelper_equals(name, "ids"))
					{
						reader.beginArray();
						while (reader.hasNext())
						{
							// Each element is read with nextInt and boxed; any exception from the
							// reader ends the whole parse at the catch blocks below.
							ids.add(global::java.lang.Integer.valueOf(reader.nextInt()));
						}
						reader.endArray();
					}
					else
					{
						reader.skipValue();
					}
				}
				reader.endObject();
				// The success result carries this very set, which MailChecker later keeps as its
				// stored ids.
				return global::com.quadazo.apptoolkit.shared.http.client.Response.success(ids);
			}
			catch (global::com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException e)
			{
				// Both caught exception kinds become the same ParseError; any other exception type
				// passes out of this method uncaught.
				return global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(e));
			}
			catch (global::java.io.IOException e)
			{
				return global::com.quadazo.apptoolkit.shared.http.client.Response.error(new global::com.quadazo.apptoolkit.shared.http.client.ParseError(e));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Modifiers(Modifiers.Public | Modifiers.Synthetic | Modifiers.Bridge | Modifiers.Volatile)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[LineNumberTable(18)]
		public override void deliverResponse(object obj)
		{
			// Untyped entry point that casts to Set before delivering.
			this.deliverResponse((global::java.util.Set)obj);
		}
	}
}
