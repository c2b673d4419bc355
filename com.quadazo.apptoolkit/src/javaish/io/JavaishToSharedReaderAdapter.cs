/*
 * Adapts a java.io.Reader to the shared Reader interface by forwarding read and close to the
 * wrapped reader, and lets using statements close it through IDisposable.
 */
namespace com.quadazo.apptoolkit.javaish.io {
    using System;

    using java.lang;
    using java.io;
    using com.quadazo.apptoolkit.shared.io;

    using Reader = com.quadazo.apptoolkit.shared.io.Reader;

    public sealed class JavaishToSharedReaderAdapter : java.lang.Object, Reader, Closeable {

	    ///<summary> wrapped enclosed input : Reader </summary>
	    private java.io.Reader @in;

        public JavaishToSharedReaderAdapter(java.io.Reader @in) {
            this.@in = @in;
        }

        /// <summary>
        /// Returns whatever the wrapped reader returns, including -1 at end of stream.
        /// </summary>
        public int read(char[] buffer, int offset, int length) {
		    return @in.read(buffer, offset, length);
	    }

        public void close() {
		    @in.close();
		
	    }

        void global::System.IDisposable.Dispose() {
            close();
        }
    }
}
