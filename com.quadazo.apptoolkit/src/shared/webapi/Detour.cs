/*
 * Represents an API error that also carries a detour title and URL, parsed from a JSON error
 * object. fromJson reads the object's fields in one pass, keeps the three keys it knows, and
 * builds the error through the public constructor, which hands the message and response on to
 * ApiError.
 */
using System.Runtime.CompilerServices;

namespace com.quadazo.apptoolkit.shared.webapi
{
    [System.Serializable]
    public sealed class Detour : ApiError
    {
        private string mDetourTitle;

        private string mDetourUrl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static com.quadazo.apptoolkit.shared.webapi.Detour fromJson(com.quadazo.apptoolkit.shared.json.stream.JsonReader @in, com.quadazo.apptoolkit.shared.http.client.NetworkResponse response)
        {
            // Each value starts as null so the check after the loop can tell which of the three
            // keys never appeared.
            string error = null;
            string title = null;
            string url = null;
            @in.beginObject();
            while (@in.hasNext())
            {
                string name = @in.nextName();
                // If a key repeats, the later value overwrites the earlier one.
                if (java.lang.String.instancehelper_equals(name, "error"))
                {
                    error = @in.nextString();
                }
                else
                {
                    if (java.lang.String.instancehelper_equals(name, "detour_title"))
                    {
                        title = @in.nextString();
                    }
                    else
                    {
                        if (java.lang.String.instancehelper_equals(name, "detour_url"))
                        {
                            url = @in.nextString();
                        }
                        else
                        {
                            // Unknown keys are skipped whole, nested values included, so the
                            // reader is left positioned on the next name.
                            @in.skipValue();
                        }
                    }
                }
            }
            @in.endObject();
            // All three keys are required; an object holding only error and detour_url parses
            // fully but still throws here.
            if (error == null || title == null || url == null)
            {
                throw new java.lang.IllegalArgumentException();
            }
            return new com.quadazo.apptoolkit.shared.webapi.Detour(error, title, url, response
                );
        }

        /// <summary>
        /// Passes null for the two middle ApiError arguments, so besides its own title and URL a
        /// detour carries only the message and response.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Detour(string message, string detourTitle, string detourUrl, com.quadazo.apptoolkit.shared.http.client.NetworkResponse
             response) : base(message, null, null, response)
        {
            this.mDetourTitle = detourTitle;
            this.mDetourUrl = detourUrl;
        }

        public string getDetourTitle()
        {
            return this.mDetourTitle;
        }

        public string getDetourUrl()
        {
            return this.mDetourUrl;
        }

        protected Detour(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context
            ) : base(info, context)
        {
        }
    }
}
