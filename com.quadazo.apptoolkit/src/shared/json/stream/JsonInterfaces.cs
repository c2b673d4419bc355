/*
 * Declares a pull-style JSON token reader that is entered with beginObject or beginArray and
 * advanced with hasNext, nextName and the typed next calls. It also offers lenient mode and line
 * and column queries, and there is an interface for objects that write themselves to a JsonWriter.
 */
namespace com.quadazo.apptoolkit.shared.json.stream
{
    public interface JsonReader
    {
        void beginObject();
        bool hasNext();
        string nextName();
        void beginArray();
        void skipValue();
        void endObject();
        void endArray();
        string nextString();
        bool nextBoolean();
        JsonToken peek();
        long nextLong();
        int nextInt();
        void nextNull();
        void setLenient(bool lenient);
        double nextDouble();
        void close();
        int getLineNumber();
        int getColumnNumber();
    }

    public interface JsonWritable
    {
        void writeJson(JsonWriter writer);
    }
}
