/*
 * Declares a character reader over byte streams and a factory that wraps an InputStream using a
 * named charset.
 */
namespace com.quadazo.apptoolkit.shared.io
{
    public interface InputStreamReaderFactory
    {
        Reader newInputStreamReader(java.io.InputStream stream, string charsetName);
    }

    public interface Reader : java.io.Closeable, java.lang.AutoCloseable
    {
        int read(char[] buffer, int offset, int length);
    }
}
