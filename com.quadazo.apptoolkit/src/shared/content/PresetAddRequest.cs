/*
 * Sends a POST with form parameters "name" and "url" for a preset, asks for a JSON reply and turns
 * caching off. parseNetworkResponse ignores the body and reports success with null, which
 * deliverResponse hands to the listener.
 */
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.webapi;
using java.util;
using java.lang;

namespace com.quadazo.apptoolkit.shared.content
{
    public sealed class PresetAddRequest : ApiRequest
    {
    	private Response.Listener mListener;
        private HashMap mParams;
        public void deliverResponse(Void response)
        {
            mListener.onResponse(response);
        }
        public PresetAddRequest(string url, string presetName, string presetUrl, Response.Listener listener, Response.ErrorListener errorListener) : base(Method.POST, url, errorListener)
        {
            addHeader("Accept", "application/json");
            setShouldCache(false);
            mParams = new HashMap();
            mParams.put("name", presetName);
            mParams.put("url", presetUrl);
            mListener = listener;
        }
        protected internal override Map getParams()
        {
            return mParams;
        }
        public override Response parseNetworkResponse(NetworkResponse response)
        {
            return Response.success(null);
        }
        /// <summary>
        /// Casts the untyped result to Void and forwards it to the typed overload; null passes the
        /// cast.
        /// </summary>
        public override void deliverResponse(object obj)
        {
            deliverResponse((Void)obj);
        }
    }
}
