namespace com.quadazo.apptoolkit.shared.drm
{
    /// <summary>
    /// This store holds at most one key exchange. add builds it from a string and returns it.
    /// </summary>
    public interface KeyExchangeStore
    {
        bool exists();
        void remove();
        KeyExchange get();
        KeyExchange add(string value);
    }

    public interface PdtbAuthorizationStore
    {
        bool has(string key);
        void remove(string key);
        PdtbAuthorization get(string key);
        PdtbAuthorization add(string key);
    }
}
