/*
 * Declares two DRM stores filled from XML: a single KeyExchange slot, and PdtbAuthorization
 * records keyed by content id.
 */
namespace com.quadazo.apptoolkit.shared.drm
{
    public interface KeyExchangeStore
    {
        bool exists();
        void remove();
        KeyExchange get();
        KeyExchange add(string xml);
    }

    public interface PdtbAuthorizationStore
    {
        bool has(string contentId);
        void remove(string contentId);
        PdtbAuthorization get(string contentId);
        PdtbAuthorization add(string xml);
    }
}
