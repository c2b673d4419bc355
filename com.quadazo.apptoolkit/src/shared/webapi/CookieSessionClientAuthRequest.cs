/*
 * Builds a signed POST request that identifies a client app to the server. The constructor fills
 * one string map with the client name, version and device id, an HMAC signature over those three
 * values made with the caller's key, and the capabilities joined by commas. getParams returns that
 * same map to the VoidRequest base. The success listener goes straight to the base constructor, so
 * this class adds no response handling of its own.
 */
using System;
namespace com.quadazo.apptoolkit.shared.webapi
{
	public sealed class CookieSessionClientAuthRequest : global::com.quadazo.apptoolkit.shared.webapi.VoidRequest
	{
		[global::IKVM.Attributes.Modifiers(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
		[global::IKVM.Attributes.Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private global::java.util.HashMap mParams;
		
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::IKVM.Attributes.Signature("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/Iterable<Ljava/lang/String;>;Ljava/lang/String;[BLcom/quadazo/apptoolkit/shared/http/client/Response$Listener<Ljava/lang/Void;>;Lcom/quadazo/apptoolkit/shared/http/client/Response$ErrorListener;)V")]
		[global::IKVM.Attributes.LineNumberTable(new byte[] { 159, 159, 110, 104, 107, 114, 114, 115, 127, 19, 110, 114, 102, 99, 127, 1, 100, 133, 137, 105, 98, 119 })]
		public CookieSessionClientAuthRequest(string url, string clientName, string clientVersion, global::java.lang.Iterable clientCapabilities, string deviceId, byte[] key, global::com.quadazo.apptoolkit.shared.http.client.Response.Listener listener, global::com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : base(Method.POST, url, listener, errorListener)
		{
			setShouldCache(false);
			this.mParams = new global::java.util.HashMap();
			this.mParams.put("client", clientName);
			this.mParams.put("client_version", clientVersion);
			this.mParams.put("device_id", deviceId);
			// The signed text joins the values with colons: client "app", version "1.2" and device
			// "d9" give "app:1.2:d9". Changing the order or the separator changes the signature.
			string text = new global::java.lang.StringBuilder().append(clientName).append(":").append(clientVersion).append(":").append(deviceId).toString();
			// The text is turned into bytes with the platform default charset before Hmac.hmac
			// signs it, and the returned string is sent as the signature parameter.
			string s = com.quadazo.apptoolkit.shared.util.Hmac.hmac(key, java.lang.String.instancehelper_getBytes(text));
			this.mParams.put("signature", s);
			global::java.lang.StringBuilder stringBuilder = new global::java.lang.StringBuilder();
			// num is a first-item flag that is 1 until the first capability is seen, so commas go
			// only between items. ["read","write"] gives "read,write", and an empty iterable gives
			// "".
			int num = 1;
			global::java.util.Iterator iterator = clientCapabilities.iterator();
			while (iterator.hasNext())
			{
				string value = (string) iterator.next();
				if (num != 0)
				{
					num = 0;
				}
				else
				{
					stringBuilder.append(',');
				}
				stringBuilder.append(value);
			}
			this.mParams.put("client_capabilities", stringBuilder.toString());
		}
		
		[global::IKVM.Attributes.Signature("()Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;")]
		protected internal override global::java.util.Map getParams()
		{
			// Returns the map built in the constructor itself, not a copy.
			return this.mParams;
		}
	}
}
