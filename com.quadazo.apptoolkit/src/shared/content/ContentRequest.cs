/*
 * Fetches a linked resource with a GET and turns the body into a content object, chosen by the
 * response's Content-Type. The constructor builds an Accept header from the built-in media types,
 * with the chat-session type and each currently available custom parser's type placed in front.
 * parseNetworkResponse removes any media-type parameters. It then tries plain JSON, the custom
 * parsers, chat-session parameters, playlist JSON, PLS, link-list JSON and HTML in that order, and
 * returns an error response for anything else. deliverResponse passes the parsed object to the
 * listener given at construction.
 */
using System;

namespace com.quadazo.apptoolkit.shared.content
{
	using ChatSession = com.quadazo.apptoolkit.shared.chat.ChatSession;
	
	using Response = com.quadazo.apptoolkit.shared.http.client.Response;
	using NetworkResponse = com.quadazo.apptoolkit.shared.http.client.NetworkResponse;
	using Request = com.quadazo.apptoolkit.shared.http.client.Request;
	using ParseError = com.quadazo.apptoolkit.shared.http.client.ParseError;
	using ApiRequest = com.quadazo.apptoolkit.shared.webapi.ApiRequest;
	using JsonDeserializationException = com.quadazo.apptoolkit.shared.json.exception.JsonDeserializationException;
	using NonBufferedJsonReader = com.quadazo.apptoolkit.shared.json.stream.NonBufferedJsonReader;
	using StringReader = com.quadazo.apptoolkit.shared.io.StringReader;
	using XmlPullParserException = com.quadazo.apptoolkit.shared.xml.XmlPullParserException;

	/// <summary>
	/// A request that returns a <see cref="Content"/> object from a remote Web server.
	/// </summary>
	public sealed class ContentRequest : ApiRequest
	{
		private ChatSession.Factory mChatSessionFactory;
		/// <summary>
		/// Elements are cast to ContentResponseParser wherever they are read; null means no custom
		/// parsers.
		/// </summary>
		private java.lang.Iterable mContentResponseParsers;
		private Link mLink;
		private Response.Listener mListener;

		/// <summary>
		/// Creates an instance that downloads a <see cref="Content"/> object from a remote Web server.
		/// </summary>
		/// <param name="chatSessionFactory">Factory that can instantiate new chat sessions. May be null if no chat session factory was provided.</param>
		/// <param name="contentResponseParsers">Parsers that can parse Quadazo Reader API responses that may be encoded
		/// in custom formats specific to the application. May be null if no special parsers are required.</param>
		/// <param name="listener">Listens for the request response from the remote Web server.</param>
		/// <param name="errorListener">Listens for the request error from the remote Web server.</param>
		public ContentRequest(Link link, string url, ChatSession.Factory chatSessionFactory, java.lang.Iterable contentResponseParsers, Response.Listener listener, Response.ErrorListener errorListener)
				: base(Request.Method.GET, url, errorListener)
		{
			mLink = link;
			mChatSessionFactory = chatSessionFactory;
			mContentResponseParsers = contentResponseParsers;
			mListener = listener;

			// compose accept header for response body
			string accept = "application/json, application/vnd.quadazo.playlist+json, audio/x-scpls, application/vnd.quadazo.linklist+json, text/html";
			if (chatSessionFactory != null)
			{
				// Prepending puts the chat-session type ahead of the built-in list; parsers are
				// prepended afterwards, so they land ahead of it.
				accept = chatSessionFactory.getChatSessionParametersJsonMimeType() + ", " + accept;
			}
			if (contentResponseParsers != null)
			{
				java.util.Iterator it = contentResponseParsers.iterator();
				while (it.hasNext())
				{
					ContentResponseParser parser = (ContentResponseParser) it.next();
					if (parser.isCurrentlyAvailable())
					{
						// Each available parser is prepended in turn, so parsers A then B give "B,
						// A, <chat type>, application/json, ...".
						accept = parser.getContentType() + ", " + accept;
					}
				}
			}
			addHeader("Accept", accept);
		}

		public override Response parseNetworkResponse(NetworkResponse response)
		{
			string contentType = (string) response.headers.get("Content-Type");
			if (contentType == null)
			{
				// A missing Content-Type gives UnsupportedContentError; the body is not inspected
				// to guess a type.
				return Response.error(new UnsupportedContentError(response));
			}
			int paramsStart = contentType.IndexOf(';');
			if (paramsStart != -1)
			{
				// Keeps only the media type, so "application/json; charset=utf-8" becomes
				// "application/json" for the comparisons below.
				contentType = contentType.Substring(0, paramsStart);
			}

			// Generic JSON is sniffed in two passes. The first looks only at the top-level "items"
			// array to choose Playlist, LinkList or Link, and the second parses the body as the
			// chosen type.
			if (string.Equals(contentType, "application/json", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					Response extractedResponse;
					NonBufferedJsonReader reader = new NonBufferedJsonReader(response.getBodyString());
					bool hasItems = false;
					bool hasLinkItems = false;
					bool hasLinkItemNameTitle = false;
					reader.beginObject();
					while (reader.hasNext())
					{
						string name = reader.nextName();
						if ("items".Equals(name))
						{
							hasItems = true;
							reader.beginArray();
							while (reader.hasNext())
							{
								// Set only when the array has at least one element, so an empty
								// "items" array leaves this false and leads to LinkList.
								hasLinkItems = true;
								reader.beginObject();
								while (reader.hasNext())
								{
									name = reader.nextName();
									reader.skipValue();
									if ("name".Equals(name) || "title".Equals(name))
									{
										// One item with a "name" or "title" key is enough to treat
										// the whole array as a link list rather than a playlist.
										hasLinkItemNameTitle = true;
									}
								}
								reader.endObject();
							}
							reader.endArray();
						}
						else
						{
							reader.skipValue();
						}
					}
					reader.endObject();

					// The first reader has already consumed the body, so a fresh reader over the
					// same string is needed for the real parse.
					reader = new NonBufferedJsonReader(response.getBodyString());
					// For example, {"items":[{"url":"a"}]} gives a Playlist, while
					// {"items":[{"title":"t"}]} or {"items":[]} gives a LinkList. A body with no
					// "items" key is read as a single Link.
					if (hasLinkItems && !hasLinkItemNameTitle)
					{
						extractedResponse = Response.success(Playlist.fromJson(reader, mLink));
					}
					else if (hasItems)
					{
						extractedResponse = Response.success(LinkList.fromJson(reader, mLink.getName(), getUrl(), mLink.getType()));
					}
					else
					{
						extractedResponse = Response.success(Link.fromJson(reader));
					}
					return extractedResponse;
				}
				catch (java.io.IOException e)
				{
					// A malformed body in either pass becomes a ParseError response instead of an
					// exception.
					return Response.error(new ParseError(e));
				}
				catch (JsonDeserializationException e)
				{
					return Response.error(new ParseError(e));
				}
			}

			// check for special content parsers first
			if (mContentResponseParsers != null)
			{
				java.util.Iterator it = mContentResponseParsers.iterator();
				while (it.hasNext())
				{
					ContentResponseParser parser = (ContentResponseParser) it.next();
					// The first available parser with a case-insensitive match wins. Because
					// "application/json" is handled above, a parser registered for that type is
					// never reached.
					if (parser.isCurrentlyAvailable() && string.Equals(contentType, parser.getContentType(), StringComparison.OrdinalIgnoreCase))
					{
						return parser.parseNetworkResponse(response);
					}
				}
			}

			if (mChatSessionFactory != null && string.Equals(contentType, mChatSessionFactory.getChatSessionParametersJsonMimeType(), StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					NonBufferedJsonReader reader = new NonBufferedJsonReader(response.getBodyString());
					// The parsed chat-session parameters are delivered as the content result.
					return Response.success(mChatSessionFactory.chatSessionParametersFromJson(reader));
				}
				catch (java.io.IOException e)
				{
					return Response.error(new ParseError(e));
				}
				catch (JsonDeserializationException e)
				{
					return Response.error(new ParseError(e));
				}
			}

			if (string.Equals(contentType, "application/vnd.quadazo.playlist+json", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					NonBufferedJsonReader reader = new NonBufferedJsonReader(response.getBodyString());
					return Response.success(Playlist.fromJson(reader, mLink));
				}
				catch (java.io.IOException e)
				{
					return Response.error(new ParseError(e));
				}
				catch (JsonDeserializationException e)
				{
					return Response.error(new ParseError(e));
				}
			}

			if (string.Equals(contentType, "audio/x-scpls", StringComparison.OrdinalIgnoreCase))
			{
				// PLS text is parsed straight from the body string, with no ParseError wrapping in
				// this branch.
				return Response.success(Playlist.fromPls(response.getBodyString(), mLink));
			}

			if (string.Equals(contentType, "application/vnd.quadazo.linklist+json", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					NonBufferedJsonReader reader = new NonBufferedJsonReader(response.getBodyString());
					return Response.success(LinkList.fromJson(reader, mLink.getName(), getUrl(), mLink.getType()));
				}
				catch (java.io.IOException e)
				{
					return Response.error(new ParseError(e));
				}
				catch (JsonDeserializationException e)
				{
					return Response.error(new ParseError(e));
				}
			}

			if (string.Equals(contentType, "text/html", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					StringReader reader = new StringReader(response.getBodyString());
					// The link list takes its name and type from the originating link and its base
					// from this request's URL.
					LinkList linkList = LinkList.fromHtml(reader, mLink.getName(), getUrl(), mLink.getType());
					if (linkList != null)
					{
						return Response.success(linkList);
					}
				}
				catch (java.io.IOException)
				{
				}
				catch (XmlPullParserException)
				{
				}
				// Reached when fromHtml returns null or throws, so an HTML response always
				// succeeds, falling back to a plain WebPage.
				return Response.success(new WebPage(mLink.getName(), getUrl()));
			}

			return Response.error(new UnsupportedContentError(response));
		}

		public override void deliverResponse(object response)
		{
			// Receives whatever object parseNetworkResponse placed in the success response;
			// callers must cast it by type.
			mListener.onResponse(response);
		}
	}

}
