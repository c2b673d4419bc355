/*
 * Holds one saved playback point (a timestamp, an optional sequence member URL, a position and a
 * duration) and converts it to and from a JSON object. writeJson emits the timestamp as an ISO
 * 8601 string and leaves out the timestamp and URL keys when they are null, while position and
 * duration are always written as numbers. fromJson walks the object key by key, accepts the
 * timestamp either as a number of seconds or as an ISO 8601 string, skips unknown keys and falls
 * back to -1 for a missing position or duration. The fields are assigned only in the constructors,
 * so a value never changes after it is built.
 */
namespace com.quadazo.apptoolkit.shared.content
{
    public sealed class ItemPlaybackPosition : global::java.lang.Object, global::com.quadazo.apptoolkit.shared.json.stream.JsonWritable
    {
        
        /// <summary>
        /// May be null; writeJson then leaves out the timestamp key, and fromJson yields null here
        /// when the key is absent.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private java.util.Date mTimestamp;
        
        /// <summary>
        /// Null when built with the three-argument constructor or read from JSON without this key;
        /// a null value keeps the key out of the written JSON.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string mSequenceMemberUrl;
        
        /// <summary>
        /// Set to -1 by fromJson when the JSON has no position key.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private int mPosition;
        
        /// <summary>
        /// Set to -1 by fromJson when the duration key is absent or holds JSON null.
        /// </summary>
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private int mDuration;
        
        public global::java.util.Date getTimestamp()
        {
            return this.mTimestamp;
        }
        
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            159, 172, 104, 103, 103, 103, 
            104
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ItemPlaybackPosition(global::java.util.Date timestamp, string sequenceMemberUrl, int position, int duration)
        {
            this.mTimestamp = timestamp;
            this.mSequenceMemberUrl = sequenceMemberUrl;
            this.mPosition = position;
            this.mDuration = duration;
        }
        
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            159, 164, 104, 103, 103, 103, 
            103
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ItemPlaybackPosition(global::java.util.Date timestamp, int position, int duration)
        {
            this.mTimestamp = timestamp;
            // Leaving the URL null means writeJson omits sequence_member_url for values built this
            // way.
            this.mSequenceMemberUrl = null;
            this.mPosition = position;
            this.mDuration = duration;
        }
        
        public int getDuration()
        {
            return this.mDuration;
        }
        
        public int getPosition()
        {
            return this.mPosition;
        }
        
        public string getSequenceMemberUrl()
        {
            return this.mSequenceMemberUrl;
        }
        
        [global::IKVM.Attributes.Throws(new string[] { "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            9, 103, 104, 108, 156, 104, 108, 141, 
            108, 110, 108, 110, 103
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void writeJson(global::com.quadazo.apptoolkit.shared.json.stream.JsonWriter @out)
        {
            @out.beginObject();
            if (this.mTimestamp != null)
            {
                @out.name("timestamp");
                // Uses the same ISO 8601 format that fromJson parses for string timestamps, so a
                // written value reads back through the string branch.
                @out.value(global::com.quadazo.apptoolkit.shared.util.DateTimeFormat.getFormat(global::com.quadazo.apptoolkit.shared.util.DateTimeFormat.PredefinedFormat.ISO_8601).format(this.mTimestamp));
            }
            if (this.mSequenceMemberUrl != null)
            {
                @out.name("sequence_member_url");
                @out.value(this.mSequenceMemberUrl);
            }
            @out.name("position");
            // The int is widened to long for the writer's numeric value call; a -1 sentinel is
            // written as -1, not dropped.
            @out.value((long)this.mPosition);
            @out.name("duration");
            @out.value((long)this.mDuration);
            @out.endObject();
        }
        
        [global::IKVM.Attributes.Throws(new string[] { "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTable(new byte[] {
            26, 102, 98, 98, 98, 98, 107, 104, 
            110, 141, 157, 155, 110, 105, 110, 105, 
            110, 109, 102, 132, 169, 134, 101, 102
        })]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition fromJson(global::com.quadazo.apptoolkit.shared.json.stream.JsonReader @in)
        {
            @in.beginObject();
            global::java.util.Date date = null;
            string sequenceMemberUrl = null;
            // -1 marks a key that never appeared, so reading an empty object gives position -1 and
            // duration -1.
            int position = -1;
            int duration = -1;
            while (@in.hasNext())
            {
                string name = @in.nextName();
                if (global::java.lang.String.instancehelper_equals(name, "timestamp"))
                {
                    if (@in.peek() == global::com.quadazo.apptoolkit.shared.json.stream.JsonToken.NUMBER)
                    {
                        // A numeric timestamp counts as seconds and is scaled to the milliseconds
                        // Date expects, so 1500 becomes a Date 1,500,000 ms after the epoch.
                        date = new global::java.util.Date(@in.nextLong() * 1000L);
                    }
                    else
                    {
                        // Any non-number token is read as a string and parsed with the ISO 8601
                        // format.
                        date = global::com.quadazo.apptoolkit.shared.util.DateTimeFormat.getFormat(global::com.quadazo.apptoolkit.shared.util.DateTimeFormat.PredefinedFormat.ISO_8601).parse(@in.nextString());
                    }
                }
                else if (global::java.lang.String.instancehelper_equals(name, "sequence_member_url"))
                {
                    sequenceMemberUrl = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if (global::java.lang.String.instancehelper_equals(name, "position"))
                {
                    position = @in.nextInt();
                }
                else
                {
                    if (!global::java.lang.String.instancehelper_equals(name, "duration"))
                    {
                        // Unknown keys have their values skipped so extra fields in the object do
                        // not stop parsing; continue goes on to the next key.
                        @in.skipValue();
                        continue;
                    }
                    if (@in.peek() == global::com.quadazo.apptoolkit.shared.json.stream.JsonToken.NULL)
                    {
                        // An explicit null duration is consumed and treated like a missing one.
                        @in.nextNull();
                        duration = -1;
                        continue;
                    }
                    duration = @in.nextInt();
                }
            }
            // Closing the object after the loop leaves the reader past this value; a duplicate key
            // simply overwrites the value read earlier.
            @in.endObject();
            return new global::com.quadazo.apptoolkit.shared.content.ItemPlaybackPosition(date, sequenceMemberUrl, position, duration);
        }
    }
}
