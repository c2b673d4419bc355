/*
 * Builds a multipart/form-data POST body once, in the constructor, from a map of text fields and a
 * map of FilePart uploads, and keeps the finished bytes for getBodyBytes alongside the matching
 * getBodyContentType. Each part is written as HYPHENS plus the boundary, its header lines, a blank
 * line, the payload and CRLF. The body then ends with a closing delimiter. Subclasses still have
 * to supply response parsing and delivery from ApiRequest.
 */
namespace com.quadazo.apptoolkit.shared.webapi
{
using System.Runtime.CompilerServices;


public abstract class MimePostRequest : com.quadazo.apptoolkit.shared.webapi.ApiRequest
{

	/// <summary>
	/// Set only in the constructor, so every call to getBodyBytes returns this same array.
	/// </summary>
	private byte[] mRequestBody;

	/// <summary>
	/// Must stay identical to the boundary named in CONTENT_TYPE, or the server cannot split the
	/// body into parts.
	/// </summary>
	private const string BOUNDARY = "----------ThIs_Is_tHe_bouNdaRY_$";

	/// <summary>
	/// These static byte arrays are filled by the static constructor and shared by every instance.
	/// </summary>
	private static byte[] BOUNDARY_BYTES;

	private const string CONTENT_TYPE = "multipart/form-data; boundary=----------ThIs_Is_tHe_bouNdaRY_$";

	private static byte[] CRLF;

	private static byte[] HYPHENS;

	[MethodImpl(MethodImplOptions.NoInlining)]
public MimePostRequest(string url, global::java.util.Map fields, global::java.util.Map files, com.quadazo.apptoolkit.shared.http.client.Response.ErrorListener errorListener) : base(Method.POST, url, errorListener)
{
			global::java.io.ByteArrayOutputStream outputStream = new global::java.io.ByteArrayOutputStream();
			// An IOException while writing is logged and rethrown unchecked, so a failed body
			// build aborts construction rather than leaving mRequestBody null.
			try {
				global::java.util.Iterator it;
				// Text parts are written in the map's iteration order. Keys and values are cast to
				// string, so any other type throws, and getBytes encodes them with the platform
				// default charset.
				for (it = fields.entrySet().iterator(); it.hasNext(); ) {
					global::java.util.Map.Entry entry;
					entry = (global::java.util.Map.Entry) it.next();
					string key;
					key = (string) entry.getKey();
					string val;
					val = (string) entry.getValue();
					outputStream.write(HYPHENS);
					outputStream.write(BOUNDARY_BYTES);
					outputStream.write(CRLF);
					outputStream.write(global::java.lang.String.instancehelper_getBytes(new global::java.lang.StringBuilder().append("Content-Disposition: form-data; name=\"").append(key).append("\"").toString()));
					outputStream.write(CRLF);
					outputStream.write(CRLF);
					outputStream.write(global::java.lang.String.instancehelper_getBytes(val));
					outputStream.write(CRLF);
				}
				// File parts follow all text parts, and each map value must be a FilePart or the
				// cast throws.
				for (it = files.entrySet().iterator(); it.hasNext(); ) {
					global::java.util.Map.Entry entry2;
					entry2 = (global::java.util.Map.Entry) it.next();
					string key2;
					key2 = (string) entry2.getKey();
					com.quadazo.apptoolkit.shared.webapi.MimePostRequest.FilePart filePart;
					filePart = (com.quadazo.apptoolkit.shared.webapi.MimePostRequest.FilePart) entry2.getValue();
					outputStream.write(HYPHENS);
					outputStream.write(BOUNDARY_BYTES);
					outputStream.write(CRLF);
					// The file part's header carries both the field name and the filename.
					outputStream.write(global::java.lang.String.instancehelper_getBytes(new global::java.lang.StringBuilder().append("Content-Disposition: form-data; name=\"").append(key2).append("\"; filename=\"").append(filePart.filename).append("\"").toString()));
					outputStream.write(CRLF);
					outputStream.write(global::java.lang.String.instancehelper_getBytes(new global::java.lang.StringBuilder().append("Content-Type: ").append(filePart.contentType).toString()));
					outputStream.write(CRLF);
					outputStream.write(CRLF);
					// The file bytes are copied as they are, with no encoding.
					outputStream.write(filePart.data);
					outputStream.write(CRLF);
				}
				// The closing delimiter repeats HYPHENS after the boundary, giving "--" + boundary
				// + "--", and tells the parser no parts follow.
				outputStream.write(HYPHENS);
				outputStream.write(BOUNDARY_BYTES);
				outputStream.write(HYPHENS);
				outputStream.write(CRLF);
				outputStream.write(CRLF);
				this.mRequestBody = outputStream.toByteArray();
			} catch (global::java.io.IOException e) {
				e.printStackTrace();
				throw new global::java.lang.RuntimeException(e);
			}
		}

public override string getBodyContentType(){return CONTENT_TYPE;}

public override byte[] getBodyBytes(){return mRequestBody;}

static MimePostRequest()
{

			BOUNDARY_BYTES = global::java.lang.String.instancehelper_getBytes(BOUNDARY);
			CRLF = new byte[] {13, 10};
			HYPHENS = new byte[] {45, 45};
		}

	/// <summary>
	/// Holds one upload's filename, content type and raw bytes, and is read by the constructor
	/// above. The values are set only through its own constructor.
	/// </summary>
	public class FilePart : global::java.lang.Object
	{

		internal string mFilename;

		internal string mContentType;

		internal byte[] mData;

[MethodImpl(MethodImplOptions.NoInlining)]
public FilePart(string filename, string contentType, byte[] data){
			this.mFilename = filename;
			this.mContentType = contentType;
			this.mData = data;
		}

		public string filename {
get{return mFilename;}
private set{mFilename = value;}
		}

		public string contentType {
get{return mContentType;}
private set{mContentType = value;}
		}

		public byte[] data {
get{return mData;}
private set{mData = value;}
		}
	}
}

}
