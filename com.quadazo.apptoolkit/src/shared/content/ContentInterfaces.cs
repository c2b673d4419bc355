/*
 * Declares storage contracts for content state keyed by Link objects or URL strings. They cover a
 * download index with audio-file queries and an explicit commit, a playback-position store whose
 * entries also carry a link and a synced flag, link-list and link-sequence stores, a preset store,
 * and a parser that turns network responses into responses.
 */
namespace com.quadazo.apptoolkit.shared.content
{
    public interface ContentResponseParser
    {
        bool isCurrentlyAvailable();
        string getContentType();
        com.quadazo.apptoolkit.shared.http.client.Response parseNetworkResponse(com.quadazo.apptoolkit.shared.http.client.NetworkResponse networkResponse);
    }

    public interface DownloadIndex
    {
        bool isCorrupt();
        /// <summary>
        /// Returns a raw Iterable, so callers must cast each element themselves.
        /// </summary>
        java.lang.Iterable getAllLinks();
        bool has(Link link);
        Link get(Link link);
        void put(Link link);
        void remove(Link link);
        void commit();
        string getAudioFileUrl(Link link);
        bool audioFileExists(Link link);
        long getAudioFileSize(Link link);
        void removeAudioFile(Link link);
    }

    public interface ItemPlaybackPositionStore
    {
        void clear();
        java.lang.Iterable getAllEntries();
        ItemPlaybackPosition get(string url);
        /// <summary>
        /// Stores the position together with its link and synced flag, and Entry exposes the same
        /// fields.
        /// </summary>
        void put(string url, ItemPlaybackPosition position, Link link, bool synced);
        bool has(string url);
        int count();

        public interface Entry
        {
            string getUrl();
            ItemPlaybackPosition getPosition();
            bool isSynced();
            Link getLink();
        }
    }

    public interface LinkListStore
    {
        bool has(string key);
        LinkList get(string key);
        void put(string key, LinkList linkList);
        void remove(string key);
    }

    public interface LinkSequenceStore
    {
        java.lang.Iterable getLinks();
        void setLinks(java.lang.Iterable links);
    }

    public interface PresetStore
    {
        bool has(Link link);
        void remove(Link link);
        java.lang.Iterable getAllLinks();
        void add(Link link);
    }
}
