/*
 * Holds a page of links together with its paging, search, playback, share and rating details, and
 * builds it from JSON, from an XHTML page or from code. fromJson and writeJson use the same
 * snake_case keys. fromHtml walks the html, body, list and li elements through processHtmlBody,
 * processHtmlList and processHtmlListItem, which share one pull parser, and each of them returns
 * with the parser on its own element's end tag. Every constructor call, including those made by
 * the with* copy methods, goes through the private constructor. That constructor copies the items
 * and groups consecutive links by section name into nested Section objects.
 */
namespace com.quadazo.apptoolkit.shared.content
{
    using global::System;
    using global::System.Runtime.Serialization;
    using static com.quadazo.apptoolkit.shared.xml.XmlPullParser.__Fields;
    
    
    /// <summary>
    /// An immutable menu page. Every change goes through a with* method that builds a new instance
    /// through the full constructor, so sections always match the items.
    /// </summary>
    [Serializable()]
    [global::IKVM.Attributes.ImplementsAttribute(new string[] { "java.io.Serializable", "com.quadazo.apptoolkit.shared.json.stream.JsonWritable" })]
    public sealed class LinkList : global::java.lang.Object, global::java.io.Serializable.__Interface, global::com.quadazo.apptoolkit.shared.json.stream.JsonWritable, global::System.Runtime.Serialization.ISerializable
    {
        
        // The page title, which may be null. fromJson fills it from either the name or the title
        // key, and processHtmlBody may replace the caller's value with the text of an h1 heading.
        // getLink and writeJson pass it on as it stands.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string name;
        
        // The page's own URL. fromJson copies it into each item whose parent category URL is
        // missing, and processHtmlBody sets it to the base URL the HTML was read against.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string url;
        
        // The private constructor's own copy of the items, never null because that constructor
        // rejects a null list. The with* methods pass this list on and the constructor copies it
        // again, so two instances built that way do not hold the same list object.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        [global::IKVM.Attributes.SignatureAttribute("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
        private global::java.util.ArrayList items;
        
        // The page type string, stored unchanged. getLink also uses it as the type of the Link it
        // builds.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string type;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string networkHomeUrl;
        
        // The base that makeFullLocationSearchUrl appends latitude and longitude to. No with*
        // method changes it, so it comes only from JSON or from the private constructor.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string locationSearchUrl;
        
        // The base that makeFullKeywordSearchUrl appends the search text to. withKeywordSearchUrl
        // is the one copy method that replaces it.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string keywordSearchUrl;

        // Defaults to 1 in the four-argument constructor and in fromJson when the key is missing.
        // No with* method changes it, and the same holds for pageCount.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private int pageNumber;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private int pageCount;
        
        // Read from JSON either as a string or as a JSON null. Unlike nextPageUrl, which has
        // withNextPageUrl, no copy method sets this one.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string previousPageUrl;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string nextPageUrl;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private bool recordingSequence;
        
        // Set either from popup_message in JSON or from the body's data-quadazo-popup-message
        // attribute, which processHtmlBody applies through withPopupMessage.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string popupMessage;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string playbackPositionUrl;
        
        // Holds the hasPlaybackPosition argument of the private constructor. hasPlaybackPosition()
        // returns it, and writeJson writes it under has_playback_position.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private bool kw;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string playerEmbeddedPageUrl;
        
        // Comes from item_delete_url in JSON or from the body's data-quadazo-item-delete-url
        // attribute through withItemDeleteUrl.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string itemDeleteUrl;
        
        // This field and the next three are copied onto the Link that getLink builds, each only
        // when it is not null.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string shareUrl;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string shareMessage;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string averageUserRating;
        
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        private string userRatingUrl;
        
        // Built only by the private constructor from the items, or restored as stored by
        // deserialization. It is null when no item has a section name. The Section lists hold the
        // same Link objects as items, in the same order.
        [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
        [global::IKVM.Attributes.SignatureAttribute("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/LinkList$Section;>;")]
        private global::java.util.ArrayList sections;
        
        
        
        public bool isRecordingSequence() {
            return this.recordingSequence;
        }
        
        // Passes a null type to the four-argument form, so every other field gets that form's
        // defaults.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.SignatureAttribute("(Ljava/lang/String;Ljava/lang/String;Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;)V")]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                21,
                108})]
        public LinkList(string name, string url, global::java.util.List items) : 
                this(name, url, items, null) {
        }
        
        // This returns the internal list itself, not a copy. Adding to it would get past the
        // section grouping done in the constructor, so use withItems or withExtraItems instead.
        [global::IKVM.Attributes.SignatureAttribute("()Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
        public global::java.util.List getItems() {
            return this.items;
        }
        
        public string getUrl() {
            return this.url;
        }
        
        public string getType() {
            return this.type;
        }
        
        public string getItemDeleteUrl() {
            return this.itemDeleteUrl;
        }
        
        // Builds a copy in which only the items differ. The private constructor copies newItems,
        // regroups the sections and throws IllegalArgumentException when newItems is null.
        // withExtraItems builds its result through this method.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.SignatureAttribute("(Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;)Lcom/quadazo/apptoolkit/shared/content/LinkList;")]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(270)))]
        public LinkList withItems(global::java.util.List newItems) {
            return new LinkList(this.name, this.url, newItems, this.type, this.networkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        // Only the page type changes. The items are still copied again and the sections rebuilt,
        // even though no link changed.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(287)))]
        public LinkList withType(string newType) {
            return new LinkList(this.name, this.url, this.items, newType, this.networkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        // Replaces the base URL that makeFullKeywordSearchUrl builds on. All other fields, the
        // items included, carry over unchanged.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(302)))]
        public LinkList withKeywordSearchUrl(string newKeywordSearchUrl) {
            return new LinkList(this.name, this.url, this.items, this.type, this.networkHomeUrl, this.locationSearchUrl, newKeywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        // This reads the "has_playback_position" flag, not whether playbackPositionUrl is set. The
        // two can disagree.
        public bool hasPlaybackPosition() {
            return this.kw;
        }
        
        // Returns a new instance with only the name replaced. The name is what getLink and
        // writeJson put out for this page.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(265)))]
        public LinkList withName(string newName) {
            return new LinkList(newName, this.url, this.items, this.type, this.networkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        public string getNetworkHomeUrl() {
            return this.networkHomeUrl;
        }
        
        // Returns a new instance with only the network home URL replaced. Like every with* method,
        // it copies the items and rebuilds the sections.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(292)))]
        public LinkList withNetworkHomeUrl(string newNetworkHomeUrl) {
            return new LinkList(this.name, this.url, this.items, this.type, newNetworkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        // Reads one JSON object into a LinkList, starting with the reader at the object's start
        // and leaving it just past the object's end. The name, url and type parameters act as
        // defaults that matching keys override, so a caller can supply values the JSON leaves out.
        // Each element of items is read by Link.fromJson from the same reader.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.ThrowsAttribute(new string[] { "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                161,
                92,
                98,
                98,
                98,
                98,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                99,
                102,
                107,
                104,
                124,
                109,
                110,
                109,
                110,
                102,
                102,
                104,
                143,
                107,
                110,
                109,
                110,
                108,
                110,
                108,
                110,
                108,
                110,
                109,
                110,
                109,
                110,
                109,
                99,
                139,
                141,
                110,
                109,
                99,
                139,
                141,
                110,
                109,
                110,
                109,
                110,
                109,
                110,
                109,
                110,
                109,
                110,
                109,
                110,
                106,
                110,
                106,
                110,
                106,
                110,
                138,
                134,
                101,
                102,
                99,
                109,
                111,
                105,
                241,
                61,
                232,
                71})]
        public static LinkList fromJson(com.quadazo.apptoolkit.shared.json.stream.JsonReader @in, string name, string url, string type) {
            // An empty items array still gives an empty list, which the constructor accepts. So
            // {"items":[]} yields a list with no links and null sections.
            global::java.util.ArrayList arrayList = null;
            string networkHomeUrl = null;
            string locationSearchUrl = null;
            string keywordSearchUrl = null;
            // A page number or count that is absent from the JSON defaults to 1, the same as the
            // short constructor.
            int pageNumber = 1;
            int pageCount = 1;
            string previousPageUrl = null;
            string nextPageUrl = null;
            bool recordingSequence = false;
            string popupMessage = null;
            string playbackPositionUrl = null;
            bool hasPlaybackPosition = false;
            string playerEmbeddedPageUrl = null;
            string itemDeleteUrl = null;
            string shareUrl = null;
            string shareMessage = null;
            string averageUserRating = null;
            string userRatingUrl = null;
            // Keys may come in any order and unknown keys are skipped. For a repeated key the last
            // value wins, and "name" and "title" both set the name.
            @in.beginObject();
            // hasNext turns false at the end of the object, and endObject then consumes the
            // closing brace.
            while (@in.hasNext()) {
                string key = @in.nextName();
                if ((global::java.lang.String.instancehelper_equals(key, "name") || global::java.lang.String.instancehelper_equals(key, "title"))) {
                    name = @in.nextString();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "url"))) {
                    url = @in.nextString();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "items"))) {
                    @in.beginArray();
                    // Only an "items" key creates the list. If the key is missing, the list stays
                    // null and the constructor rejects it.
                    arrayList = new global::java.util.ArrayList();
                    // Each element must be an object that Link.fromJson can read. That call moves
                    // the reader past the element, so the loop can test for the next one.
                    while (@in.hasNext()) {
                        arrayList.add(global::com.quadazo.apptoolkit.shared.content.Link.fromJson(@in));
                    }
                    @in.endArray();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "type"))) {
                    type = @in.nextString();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "network_home_url"))) {
                    networkHomeUrl = @in.nextString();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "location_search_url"))) {
                    locationSearchUrl = @in.nextString();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "keyword_search_url"))) {
                    keywordSearchUrl = @in.nextString();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "page_number"))) {
                    // The value is stored as read. Zero and negative numbers are not rejected
                    // here.
                    pageNumber = @in.nextInt();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "page_count"))) {
                    pageCount = @in.nextInt();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "previous_page_url"))) {
                    // A JSON null here is read as a null URL. nextString alone would not accept a
                    // null token.
                    if ((@in.peek() == com.quadazo.apptoolkit.shared.json.stream.JsonToken.NULL)) {
                        previousPageUrl = null;
                        @in.nextNull();
                    }
                    else {
                        previousPageUrl = @in.nextString();
                    }
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "next_page_url"))) {
                    if ((@in.peek() == com.quadazo.apptoolkit.shared.json.stream.JsonToken.NULL)) {
                        nextPageUrl = null;
                        @in.nextNull();
                    }
                    else {
                        nextPageUrl = @in.nextString();
                    }
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "is_recording_sequence"))) {
                    // Both flags are false unless the key is present and true.
                    recordingSequence = @in.nextBoolean();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "popup_message"))) {
                    popupMessage = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "playback_position_url"))) {
                    playbackPositionUrl = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "has_playback_position"))) {
                    hasPlaybackPosition = @in.nextBoolean();
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "player_embedded_page_url"))) {
                    playerEmbeddedPageUrl = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "item_delete_url"))) {
                    itemDeleteUrl = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "share_url"))) {
                    shareUrl = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "share_message"))) {
                    shareMessage = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "average_user_rating"))) {
                    averageUserRating = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else if ((global::java.lang.String.instancehelper_equals(key, "user_rating_url"))) {
                    userRatingUrl = global::com.quadazo.apptoolkit.shared.json.JsonUtil.nextStringOrNull(@in);
                }
                else {
                    // skipValue passes over the whole value, nested objects and arrays included,
                    // so the reader stays positioned at the next key.
                    @in.skipValue();
                }
            }
            @in.endObject();
            // This runs after the whole object is read because "url" may come after "items". It
            // only fills links whose parent category URL is missing and never replaces one that is
            // set. Without "items" the constructor rejects the list.
            if ((url != null) && (arrayList != null)) {
                // Replacing links by index keeps the list size fixed, so the loop bound stays
                // valid while links are swapped.
                for (int i = 0; (i < arrayList.size()); i++) {
                    global::com.quadazo.apptoolkit.shared.content.Link link = ((global::com.quadazo.apptoolkit.shared.content.Link)(arrayList.get(i)));
                    if ((link.getParentCategoryUrl() == null)) {
                        // Links are immutable, so the updated copy replaces the old one in place.
                        // Keeping the same index keeps the order.
                        arrayList.set(i, link.withParentCategoryUrl(url));
                    }
                }
            }
            // The local hasPlaybackPosition goes into the constructor's flag slot. The constructor
            // copies arrayList again, so later changes to arrayList would not reach the result.
            return new LinkList(name, url, arrayList, type, networkHomeUrl, locationSearchUrl, keywordSearchUrl, pageNumber, pageCount, previousPageUrl, nextPageUrl, recordingSequence, popupMessage, playbackPositionUrl, hasPlaybackPosition, playerEmbeddedPageUrl, itemDeleteUrl, shareUrl, shareMessage, averageUserRating, userRatingUrl);
        }
        
        // Parses an XHTML page from the reader and returns its link list, or null. The document
        // must be well-formed XML with an html root, or require throws XmlPullParserException.
        // baseUrl resolves relative hrefs and becomes the list URL, name is the fallback title,
        // and type is stored as given.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.ThrowsAttribute(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                162,
                46,
                103,
                108,
                103,
                103,
                109,
                105,
                105,
                130,
                103,
                109,
                140,
                134,
                98})]
        public static LinkList fromHtml(com.quadazo.apptoolkit.shared.io.Reader @in, string name, string baseUrl, string type) {
            // Namespace processing is off, so tag and attribute names are matched exactly as
            // written, prefixes included.
            com.quadazo.apptoolkit.shared.xml.XmlPullParser xmlPullParser = new com.quadazo.apptoolkit.shared.xml.KXmlParser(null);
            xmlPullParser.setFeature("http://xmlpull.org/v1/doc/features.html#process-namespaces", false);
            xmlPullParser.setInput(@in);
            // nextTag moves to the first start tag and passes over whitespace on the way. require
            // then throws unless that tag is html.
            xmlPullParser.nextTag();
            xmlPullParser.require(START_TAG, null, "html");
            // Elements before body are skipped whole. The first body decides the result and
            // anything after it is never read.
            while ((xmlPullParser.next() != END_TAG)) {
                // Text, comments and other events that are not start tags inside html are passed
                // over. The loop ends at html's own end tag.
                if ((xmlPullParser.getEventType() != START_TAG)) {
                    continue;
                }
                string tagName = xmlPullParser.getName();
                if ((global::java.lang.String.instancehelper_equals(tagName, "body"))) {
                    return global::com.quadazo.apptoolkit.shared.content.LinkList.processHtmlBody(xmlPullParser, name, baseUrl, type);
                }
                global::com.quadazo.apptoolkit.shared.xml.XmlPullUtil.skip(xmlPullParser);
            }
            // The result is null when there is no body element, as well as when processHtmlBody
            // rejects the page.
            return null;
        }
        
        public string getName() {
            return this.name;
        }
        
        // Builds a Link that points at this page, using its own name, URL and type.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                160,
                133,
                120,
                104,
                141,
                104,
                141,
                104,
                141,
                104,
                141})]
        public global::com.quadazo.apptoolkit.shared.content.Link getLink() {
            // The link carries only the name, URL and type, plus the share and rating fields that
            // are set. Paging, search and playback details are not carried over.
            global::com.quadazo.apptoolkit.shared.content.Link link = new global::com.quadazo.apptoolkit.shared.content.Link(this.name, this.url, this.type);
            if ((this.shareUrl != null)) {
                // Each with* call on the Link returns the updated Link rather than changing it, so
                // the result is assigned back at every step.
                link = link.withShareUrl(this.shareUrl);
            }
            if ((this.shareMessage != null)) {
                link = link.withShareMessage(this.shareMessage);
            }
            if ((this.averageUserRating != null)) {
                link = link.withAverageUserRating(this.averageUserRating);
            }
            if ((this.userRatingUrl != null)) {
                link = link.withUserRatingUrl(this.userRatingUrl);
            }
            return link;
        }
        
        public string getPlaybackPositionUrl() {
            return this.playbackPositionUrl;
        }
        
        // Fills the remaining fields with defaults: null strings, false flags, and 1 for both page
        // number and page count. processHtmlBody uses this form and then applies the body
        // attributes through with* calls.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.SignatureAttribute("(Ljava/lang/String;Ljava/lang/String;Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;Ljava/lang/String;)V")]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                26,
                126})]
        public LinkList(string name, string url, global::java.util.List items, string type) : 
                this(name, url, items, type, null, null, null, 1, 1, null, null, false, null, null, false, null, null, null, null, null, null) {
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.SignatureAttribute("(Ljava/lang/String;Ljava/lang/String;Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;IILjava/lang/" +
            "String;Ljava/lang/String;ZLjava/lang/String;Ljava/lang/String;ZLjava/lang/Strin" +
            "g;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/" +
            "lang/String;Ljava/lang/String;)V")]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                159,
                123,
                166,
                104,
                99,
                144,
                103,
                103,
                108,
                104,
                104,
                104,
                104,
                104,
                104,
                104,
                104,
                103,
                104,
                104,
                103,
                104,
                104,
                104,
                104,
                104,
                104,
                98,
                127,
                0,
                105,
                98,
                130,
                98,
                102,
                103,
                99,
                99,
                127,
                3,
                105,
                125,
                113,
                99,
                131,
                100,
                100,
                135,
                106,
                101,
                100,
                145,
                104,
                98,
                135})]
        private LinkList(string name, string url, global::java.util.List items, string type, string networkHomeUrl, string locationSearchUrl, string keywordSearchUrl, int pageNumber, int pageCount, string previousPageUrl, string nextPageUrl, bool recordingSequence, string popupMessage, string playbackPositionUrl, bool hasPlaybackPosition, string playerEmbeddedPageUrl, string itemDeleteUrl, string shareUrl, string shareMessage, string averageUserRating, string userRatingUrl) {
            // Sections are rebuilt here from the items on every construction, so each with* copy
            // regroups its own list and never shares groups with the instance it came from.
            // Items is the one required argument. Every other field may be null. Page values are
            // not range-checked.
            if ((items == null)) {
                // The check runs before any field is set, so a null list produces no instance at
                // all.
                throw new global::java.lang.IllegalArgumentException("items cannot be null");
            }
            this.name = name;
            this.url = url;
            // The list is copied so the caller can change its own list afterwards without
            // affecting this instance. The Link objects themselves are shared, not copied.
            this.items = new global::java.util.ArrayList(items);
            this.type = type;
            this.networkHomeUrl = networkHomeUrl;
            this.locationSearchUrl = locationSearchUrl;
            this.keywordSearchUrl = keywordSearchUrl;
            this.pageNumber = pageNumber;
            this.pageCount = pageCount;
            this.previousPageUrl = previousPageUrl;
            this.nextPageUrl = nextPageUrl;
            this.recordingSequence = recordingSequence;
            this.popupMessage = popupMessage;
            this.playbackPositionUrl = playbackPositionUrl;
            this.kw = hasPlaybackPosition;
            this.playerEmbeddedPageUrl = playerEmbeddedPageUrl;
            this.itemDeleteUrl = itemDeleteUrl;
            this.shareUrl = shareUrl;
            this.shareMessage = shareMessage;
            this.averageUserRating = averageUserRating;
            this.userRatingUrl = userRatingUrl;
            // A single named link anywhere in the list turns on grouping for the whole list,
            // including the unnamed links before it.
            bool hasSectionNames = false;
            // The first pass only looks for any section name and stops at the first one it finds.
            // A list with no names costs this single scan and keeps sections null.
            global::java.util.Iterator it = items.iterator();
            while (it.hasNext()) {
                global::com.quadazo.apptoolkit.shared.content.Link link = ((global::com.quadazo.apptoolkit.shared.content.Link)(it.next()));
                if ((link.getSectionName() != null)) {
                    hasSectionNames = true;
                    break;
                }
            }
            // Grouping keeps the item order and only joins consecutive links with the same section
            // name. Names A, A, null, B, A give four sections: A (2 links), a section with a null
            // name (1), B (1) and A (1). So a name can appear in more than one section, and
            // unnamed links get a section of their own.
            if (hasSectionNames) {
                global::java.util.ArrayList arrayList = new global::java.util.ArrayList();
                // A null currentSectionItems means no run is open. That is the case only before
                // the first link and right after a run has been closed.
                string currentSectionName = null;
                global::java.util.ArrayList currentSectionItems = null;
                global::java.util.Iterator it1 = items.iterator();
                while (it1.hasNext()) {
                    global::com.quadazo.apptoolkit.shared.content.Link link = ((global::com.quadazo.apptoolkit.shared.content.Link)(it1.next()));
                    string sectionName = link.getSectionName();
                    // The reference test is a quick path only. Names that are different objects
                    // but equal strings still stay in one section through the equals check below.
                    // A null name next to a non-null one always closes the open section.
                    if (((currentSectionItems != null) && ((object)currentSectionName != (object)sectionName))) {
                        // For names null, null, A: the second null matches the first by reference
                        // and joins its run. A then closes that run, giving a null-named section
                        // of 2 links and an A section of 1.
                        if (((currentSectionName == null) 
                                    || (sectionName == null) 
                                    || !global::java.lang.String.instancehelper_equals(currentSectionName, sectionName))) {
                            // Closing a run stores it and resets both trackers. The block below
                            // then opens a new run that starts with the current link.
                            arrayList.add(new Section(currentSectionName, currentSectionItems));
                            currentSectionName = null;
                            currentSectionItems = null;
                        }
                    }
                    if ((currentSectionItems == null)) {
                        // Opening a run takes the current link's name, which may be null. That is
                        // how unnamed links end up in runs of their own.
                        currentSectionName = sectionName;
                        currentSectionItems = new global::java.util.ArrayList();
                    }
                    // The link joins whichever run is open at this point, either the one it
                    // continues or the one just opened for it.
                    currentSectionItems.add(link);
                }
                // The last open run is never closed inside the loop, so it is added here. The loop
                // always adds at least one link, so for a non-empty list this always runs.
                if ((currentSectionItems != null)) {
                    arrayList.add(new Section(currentSectionName, currentSectionItems));
                }
                this.sections = arrayList;
            }
            else {
                // Callers must expect null, not an empty list, when no link has a section name.
                // That includes an empty item list.
                this.sections = null;
            }
        }
        
        // Builds the search URL by appending the encoded text twice, under keywords and under
        // search_text. For a base without '?', text "rock" and instant true, the base is followed
        // by "?keywords=rock&search_text=rock&instant=true".
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                159,
                62,
                130,
                102,
                109,
                113,
                100,
                142,
                172,
                108,
                108,
                104,
                108,
                188,
                2,
                98,
                141,
                99,
                140})]
        public string makeFullKeywordSearchUrl(string text, bool instant) {
            // keywordSearchUrl must be set: indexOf on a null string throws. The first parameter
            // is joined with "?", or with "&" when the base already has a query.
            global::java.lang.StringBuilder stringBuilder = new global::java.lang.StringBuilder();
            stringBuilder.append(this.keywordSearchUrl);
            // A '?' anywhere in the base counts as an existing query, so the next parameter is
            // joined with "&".
            int num = global::java.lang.String.instancehelper_indexOf(this.keywordSearchUrl, "?");
            if ((num == -1)) {
                stringBuilder.append("?");
            }
            else {
                stringBuilder.append("&");
            }
            try {
                // The text is encoded once and reused for both parameters, so the two always carry
                // identical values.
                string text1 = global::com.quadazo.apptoolkit.shared.net.URLEncoder.encode(text, "UTF-8");
                stringBuilder.append("keywords=");
                stringBuilder.append(text1);
                stringBuilder.append("&search_text=");
                stringBuilder.append(text1);
            }
            catch (global::java.io.UnsupportedEncodingException unsupportedEncodingException) {
                // The checked UnsupportedEncodingException for the named UTF-8 charset is wrapped
                // in an unchecked RuntimeException, so callers need no handler for it.
                throw new global::java.lang.RuntimeException(unsupportedEncodingException);
            }
            // The instant flag is only ever added as true. When it is false, the parameter is left
            // out entirely.
            if (instant) {
                stringBuilder.append("&instant=true");
            }
            return stringBuilder.ToString();
        }
        
        // Reads one li element, starting with the parser on its start tag, and returns a Link
        // built from its first usable anchor, or null. Child elements other than a are skipped
        // whole, so an anchor nested inside another tag in the li is not seen.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.ThrowsAttribute(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                161,
                187,
                98,
                109,
                108,
                105,
                130,
                103,
                118,
                109,
                112,
                110,
                103,
                105,
                168,
                99,
                110,
                110,
                114,
                105,
                114,
                132,
                110,
                110,
                110,
                104,
                109,
                127,
                15,
                107,
                114,
                137,
                117,
                103,
                127,
                4,
                42,
                168,
                137,
                114,
                169,
                98,
                134,
                101,
                109})]
        private static Link processHtmlListItem(com.quadazo.apptoolkit.shared.xml.XmlPullParser parser, string baseUrl) {
            global::com.quadazo.apptoolkit.shared.content.Link link = null;
            parser.require(START_TAG, null, "li");
            while ((parser.next() != END_TAG)) {
                if ((parser.getEventType() != START_TAG)) {
                    continue;
                }
                string tagName = parser.getName();
                // Only the first usable anchor in an item counts. Once a link exists, later
                // anchors are skipped like any other element.
                if ((global::java.lang.String.instancehelper_equals(tagName, "a") && (link == null))) {
                    string href = parser.getAttributeValue(null, "href");
                    // An href with no colon is treated as relative and resolved against baseUrl.
                    // With a base path ending in /menu/index.html, "item?id=3" becomes the same
                    // host's /menu/item?id=3. Any href containing a colon is kept as written, and
                    // so is an empty one, which is rejected below.
                    if ((((href != null) 
                                && !global::java.lang.String.instancehelper_equals(href, "")) 
                                && (global::java.lang.String.instancehelper_indexOf(href, ":") == -1))) {
                        // The base is parsed only when a relative href is found. A malformed
                        // baseUrl therefore throws MalformedURLException, an IOException, only
                        // when such an href appears.
                        global::java.net.URL uRL = new global::java.net.URL(baseUrl);
                        global::java.net.URL uRL1 = new global::java.net.URL(uRL, href);
                        href = uRL1.ToString();
                    }
                    string type = null;
                    string attributeValue = parser.getAttributeValue(null, "rel");
                    string text1 = parser.getAttributeValue(null, "data-quadazo-type");
                    // rel="search" takes priority over the data type attribute. With neither
                    // present, the link type is null.
                    if (((attributeValue != null) && global::java.lang.String.instancehelper_equals(attributeValue, "search"))) {
                        type = "search";
                    }
                    else if (((text1 != null) && !global::java.lang.String.instancehelper_equals(text1, ""))) {
                        type = text1;
                    }
                    // These attributes are read now because readText below moves the parser past
                    // the start tag. XmlPullParser only returns attributes while it is positioned
                    // on a START_TAG.
                    string pdsyncParameters = parser.getAttributeValue(null, "data-quadazo-pdsync-parameters");
                    string attributeValue1 = parser.getAttributeValue(null, "data-quadazo-pdsync-supported-products");
                    string attributeValue2 = parser.getAttributeValue(null, "data-quadazo-standalone-name");
                    // readText consumes the anchor's text up to its end tag, which the require
                    // call then checks.
                    string name = com.quadazo.apptoolkit.shared.xml.XmlPullUtil.readText(parser);
                    parser.require(END_TAG, null, "a");
                    // An anchor with empty text or an empty href makes no link. The next anchor in
                    // the same item may then be tried.
                    if ((((name != null) && !global::java.lang.String.instancehelper_equals(name, "")) 
                                && ((href != null) && !global::java.lang.String.instancehelper_equals(href, "")))) {
                        // The data attributes are applied one at a time, and each only when it is
                        // non-empty. A missing or empty attribute leaves the Link's own value
                        // untouched.
                        link = new global::com.quadazo.apptoolkit.shared.content.Link(name, href, type);
                        if (((pdsyncParameters != null) && !global::java.lang.String.instancehelper_equals(pdsyncParameters, ""))) {
                            link = link.withPdsyncParameters(pdsyncParameters);
                        }
                        if (((attributeValue1 != null) 
                                    && !global::java.lang.String.instancehelper_equals(attributeValue1, ""))) {
                            global::java.util.HashSet hashSet = new global::java.util.HashSet();
                            // The value is split on commas and nothing is trimmed. "a, b" gives
                            // "a" and " b". Repeats fold into one entry of the set.
                            string[] strArray = global::java.lang.String.instancehelper_split(attributeValue1, ",");
                            // String.split drops trailing empty strings, so "a,b," gives a and b.
                            // A leading comma keeps an empty entry, so ",a" gives "" and "a".
                            int num = 0;
                            int num1 = strArray.Length;
                            while ((num < num1)) {
                                string text3 = strArray[num];
                                hashSet.add(text3);
                                num++;
                            }
                            link = link.withPdsyncSupportedProducts(hashSet);
                        }
                        if (((attributeValue2 != null) && !global::java.lang.String.instancehelper_equals(attributeValue2, ""))) {
                            link = link.withStandaloneName(attributeValue2);
                        }
                    }
                }
                else {
                    // Any element that is not an anchor, and any anchor once a link exists, is
                    // skipped whole. Because of that, the loop's next END_TAG at this level is the
                    // li's own.
                    global::com.quadazo.apptoolkit.shared.xml.XmlPullUtil.skip(parser);
                }
            }
            // The parser must stop on this item's end tag so the caller's loop continues with the
            // next sibling.
            parser.require(END_TAG, null, "li");
            return link;
        }
        
        // Starts on the start tag of a ul or ol and collects a Link from each direct li child, in
        // document order. Other child elements are skipped whole, and the method returns on the
        // list's end tag.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.ThrowsAttribute(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
        [global::IKVM.Attributes.SignatureAttribute("(Lcom/quadazo/apptoolkit/shared/xml/XmlPullParser;Ljava/lang/String;)Ljava/util/List<Lco" +
            "m/quadazo/apptoolkit/shared/content/Link;>;")]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                161,
                241,
                102,
                108,
                105,
                130,
                103,
                109,
                126,
                104,
                99,
                136,
                98,
                134,
                101})]
        private static global::java.util.List processHtmlList(com.quadazo.apptoolkit.shared.xml.XmlPullParser parser, string baseUrl) {
            global::java.util.ArrayList arrayList = new global::java.util.ArrayList();
            while ((parser.next() != END_TAG)) {
                if ((parser.getEventType() != START_TAG)) {
                    continue;
                }
                string tagName = parser.getName();
                // The class attribute is read before dispatch because processHtmlListItem moves
                // the parser off this start tag.
                string attributeValue = parser.getAttributeValue(null, "class");
                // The class test matches a substring, so any class containing "backLink", such as
                // "noBackLinks", is also skipped.
                if ((global::java.lang.String.instancehelper_equals(tagName, "li") 
                            && !((attributeValue != null) && (global::java.lang.String.instancehelper_indexOf(attributeValue, "backLink") != -1)))) {
                    // The li is read through its end tag, so the loop can carry on with its next
                    // sibling.
                    global::com.quadazo.apptoolkit.shared.content.Link link = com.quadazo.apptoolkit.shared.content.LinkList.processHtmlListItem(parser, baseUrl);
                    // Items without a usable link are dropped, so the result may be shorter than
                    // the number of li elements.
                    if ((link != null)) {
                        arrayList.add(link);
                    }
                }
                else {
                    global::com.quadazo.apptoolkit.shared.xml.XmlPullUtil.skip(parser);
                }
            }
            return arrayList;
        }
        
        // Used by processHtmlBody after construction. Like every with* method, it returns a new
        // instance with the items copied and the sections rebuilt.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(307)))]
        public LinkList withPopupMessage(string newPopupMessage) {
            return new LinkList(this.name, this.url, this.items, this.type, this.networkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, newPopupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        // Returns a new instance with only the item delete URL replaced, and is used by
        // processHtmlBody for the body attribute.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(312)))]
        public LinkList withItemDeleteUrl(string newItemDeleteUrl) {
            return new LinkList(this.name, this.url, this.items, this.type, this.networkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, this.nextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, newItemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        // Called with the parser on the body start tag, and returns the page's link list or null.
        // When the page is not marked as a link list, it returns at once and leaves the rest of
        // the body unread, which fromHtml accepts because it returns straight away as well.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.ThrowsAttribute(new string[] { "com.quadazo.apptoolkit.shared.xml.XmlPullParserException", "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                162,
                5,
                109,
                109,
                112,
                130,
                109,
                109,
                98,
                108,
                105,
                130,
                104,
                110,
                110,
                109,
                110,
                132,
                109,
                127,
                31,
                138,
                134,
                101,
                107,
                130,
                107,
                99,
                138,
                99,
                138})]
        private static global::com.quadazo.apptoolkit.shared.content.LinkList processHtmlBody(com.quadazo.apptoolkit.shared.xml.XmlPullParser parser, string name, string baseUrl, string type) {
            parser.require(START_TAG, null, "body");
            string attributeValue = parser.getAttributeValue(null, "class");
            // Only a body whose class attribute is exactly "linkListPage", ignoring case, is
            // accepted. A class list such as "a linkListPage" is rejected.
            if ((attributeValue == null)) {
                return null;
            }
            if (!global::java.lang.String.instancehelper_equalsIgnoreCase(attributeValue, "linkListPage")) {
                return null;
            }
            // The body attributes are read before the loop moves the parser off the start tag.
            // Unlike the li attributes, they are only tested for null, so an empty value is kept
            // as an empty string.
            string text = parser.getAttributeValue(null, "data-quadazo-popup-message");
            string attributeValue1 = parser.getAttributeValue(null, "data-quadazo-item-delete-url");
            global::java.util.List list = null;
            while ((parser.next() != END_TAG)) {
                if ((parser.getEventType() != START_TAG)) {
                    continue;
                }
                string tagName = parser.getName();
                string attributeValue2 = parser.getAttributeValue(null, "id");
                if ((global::java.lang.String.instancehelper_equals(tagName, "h1"))) {
                    // readText consumes the heading's text up to its end tag, and the result is
                    // trimmed before the comparison, so " Main Menu " also keeps the caller's
                    // name.
                    string text1 = global::java.lang.String.instancehelper_trim(com.quadazo.apptoolkit.shared.xml.XmlPullUtil.readText(parser));
                    // The heading "Main Menu" keeps the name the caller passed in. Any other
                    // heading, trimmed, replaces it, and a later h1 overrides an earlier one.
                    if (!global::java.lang.String.instancehelper_equals(text1, "Main Menu")) {
                        name = text1;
                    }
                    parser.require(END_TAG, null, "h1");
                }
                else if (((global::java.lang.String.instancehelper_equals(tagName, "ul") || global::java.lang.String.instancehelper_equals(tagName, "ol")) && ((attributeValue2 != null) && (global::java.lang.String.instancehelper_equals(attributeValue2, "numberedLinks") || global::java.lang.String.instancehelper_equals(attributeValue2, "mainLinks"))))) {
                    list = com.quadazo.apptoolkit.shared.content.LinkList.processHtmlList(parser, baseUrl);
                }
                else {
                    global::com.quadazo.apptoolkit.shared.xml.XmlPullUtil.skip(parser);
                }
            }
            // A page with no usable links counts as not a link list and gives null rather than an
            // empty LinkList.
            if (((list == null) 
                        || (list.size() == 0))) {
                return null;
            }
            // The base URL becomes the list's own URL. The body attributes are applied after
            // construction because the four-argument constructor has no place for them.
            com.quadazo.apptoolkit.shared.content.LinkList linkList = new com.quadazo.apptoolkit.shared.content.LinkList(name, baseUrl, list, type);
            if ((text != null)) {
                linkList = linkList.withPopupMessage(text);
            }
            if ((attributeValue1 != null)) {
                linkList = linkList.withItemDeleteUrl(attributeValue1);
            }
            return linkList;
        }
        public string getLocationSearchUrl() {
            return this.locationSearchUrl;
        }
        
        public string getKeywordSearchUrl() {
            return this.keywordSearchUrl;
        }
        
        public int getPageNumber() {
            return this.pageNumber;
        }
        
        public int getPageCount() {
            return this.pageCount;
        }
        
        public string getPreviousPageUrl() {
            return this.previousPageUrl;
        }
        
        public string getNextPageUrl() {
            return this.nextPageUrl;
        }
        
        public string getPopupMessage() {
            return this.popupMessage;
        }
        
        public string getPlayerEmbeddedPageUrl() {
            return this.playerEmbeddedPageUrl;
        }
        
        public string getShareUrl() {
            return this.shareUrl;
        }
        
        public string getShareMessage() {
            return this.shareMessage;
        }
        
        public string getAverageUserRating() {
            return this.averageUserRating;
        }
        
        public string getUserRatingUrl() {
            return this.userRatingUrl;
        }
        
        // Returns the stored list itself. Each Section's links are the same objects as in
        // getItems, in item order.
        [global::IKVM.Attributes.SignatureAttribute("()Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/LinkList$Section;>;")]
        public global::java.util.List getSections() {
            return this.sections;
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.SignatureAttribute("(Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;)Lcom/quadazo/apptoolkit/shared/co" +
            "ntent/LinkList;")]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                160,
                161,
                104,
                130,
                113,
                123,
                104,
                98})]
        public LinkList withExtraItems(global::java.util.List extraItems) {
            // When nothing is added, the same instance is returned, not a copy. A null argument
            // throws.
            if ((extraItems.size() == 0)) {
                return this;
            }
            // The extra links go after the current ones, and the sections are regrouped over the
            // combined list.
            global::java.util.ArrayList arrayList = new global::java.util.ArrayList(items);
            global::java.util.Iterator it = extraItems.iterator();
            while (it.hasNext()) {
                global::com.quadazo.apptoolkit.shared.content.Link link = ((global::com.quadazo.apptoolkit.shared.content.Link)(it.next()));
                arrayList.add(link);
            }
            return this.withItems(arrayList);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(297)))]
        public LinkList withNextPageUrl(string newNextPageUrl) {
            return new LinkList(this.name, this.url, this.items, this.type, this.networkHomeUrl, this.locationSearchUrl, this.keywordSearchUrl, this.pageNumber, this.pageCount, this.previousPageUrl, newNextPageUrl, this.recordingSequence, this.popupMessage, this.playbackPositionUrl, this.kw, this.playerEmbeddedPageUrl, this.itemDeleteUrl, this.shareUrl, this.shareMessage, this.averageUserRating, this.userRatingUrl);
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(((ushort)(317)))]
        public string makeFullKeywordSearchUrl(string text) {
            // This is the same as the two-argument form with instant set to false.
            return this.makeFullKeywordSearchUrl(text, false);
        }
        
        // Appends latitude and longitude to locationSearchUrl, using the same "?" or "&" rule as
        // the keyword form, so that base must be set. For 51.5 and -0.25, String.valueOf gives
        // "51.5" and "-0.25", which are then encoded into the query.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                160,
                233,
                102,
                109,
                113,
                100,
                142,
                172,
                114,
                108,
                104,
                114,
                108,
                186,
                2,
                98,
                141})]
        public string makeFullLocationSearchUrl(double latitude, double longitude) {
            global::java.lang.StringBuilder stringBuilder = new global::java.lang.StringBuilder();
            stringBuilder.append(this.locationSearchUrl);
            int num = global::java.lang.String.instancehelper_indexOf(this.locationSearchUrl, "?");
            if ((num == -1)) {
                stringBuilder.append("?");
            }
            else {
                stringBuilder.append("&");
            }
            try {
                // String.valueOf uses Java's double formatting. Magnitudes below 0.001 come out in
                // E notation, so 0.0005 becomes "5.0E-4", and a whole value such as 10 becomes
                // "10.0".
                string text = global::com.quadazo.apptoolkit.shared.net.URLEncoder.encode(global::java.lang.String.valueOf(latitude), "UTF-8");
                stringBuilder.append("latitude=");
                stringBuilder.append(text);
                text = global::com.quadazo.apptoolkit.shared.net.URLEncoder.encode(global::java.lang.String.valueOf(longitude), "UTF-8");
                stringBuilder.append("&longitude=");
                stringBuilder.append(text);
            }
            catch (global::java.io.UnsupportedEncodingException unsupportedEncodingException) {
                throw new global::java.lang.RuntimeException(unsupportedEncodingException);
            }
            return stringBuilder.ToString();
        }
        
        // Writes this list as one JSON object under the keys fromJson reads, leaving out null
        // strings, and writes each item through Link.writeJson. fromJson falls back to its
        // parameters when name, url or type is missing. A list written with a null name can
        // therefore take the caller's default when it is read back.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::IKVM.Attributes.ThrowsAttribute(new string[] { "java.io.IOException" })]
        [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                161,
                0,
                103,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                105,
                108,
                142,
                105,
                108,
                142,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                136,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                104,
                108,
                141,
                108,
                103,
                127,
                1,
                103,
                98,
                103,
                103})]
        public void writeJson(com.quadazo.apptoolkit.shared.json.stream.JsonWriter @out) {
            @out.beginObject();
            // The keys are written in a fixed order. fromJson accepts them in any order, so the
            // order carries no meaning.
            if ((this.name != null)) {
                @out.name("name");
                @out.value(this.name);
            }
            if ((this.url != null)) {
                @out.name("url");
                @out.value(this.url);
            }
            if ((this.type != null)) {
                @out.name("type");
                @out.value(this.type);
            }
            if ((this.networkHomeUrl != null)) {
                @out.name("network_home_url");
                @out.value(this.networkHomeUrl);
            }
            if ((this.locationSearchUrl != null)) {
                @out.name("location_search_url");
                @out.value(this.locationSearchUrl);
            }
            if ((this.keywordSearchUrl != null)) {
                @out.name("keyword_search_url");
                @out.value(this.keywordSearchUrl);
            }
            // A page number or count of 0 or less is left out. Reading it back with fromJson gives
            // 1, so those values do not survive a round trip.
            if ((this.pageNumber > 0)) {
                @out.name("page_number");
                @out.value(((long)(this.pageNumber)));
            }
            if ((this.pageCount > 0)) {
                @out.name("page_count");
                @out.value(((long)(this.pageCount)));
            }
            if ((this.previousPageUrl != null)) {
                @out.name("previous_page_url");
                @out.value(this.previousPageUrl);
            }
            if ((this.nextPageUrl != null)) {
                @out.name("next_page_url");
                @out.value(this.nextPageUrl);
            }
            // These flags are written only when true. A missing key reads back as false, so
            // nothing is lost.
            if (this.recordingSequence) {
                @out.name("is_recording_sequence");
                @out.value(true);
            }
            if ((this.popupMessage != null)) {
                @out.name("popup_message");
                @out.value(this.popupMessage);
            }
            if ((this.playbackPositionUrl != null)) {
                @out.name("playback_position_url");
                @out.value(this.playbackPositionUrl);
            }
            if (this.kw) {
                @out.name("has_playback_position");
                // This branch runs only when the flag is true, so the value written here is always
                // true.
                @out.value(this.kw);
            }
            if ((this.playerEmbeddedPageUrl != null)) {
                @out.name("player_embedded_page_url");
                @out.value(this.playerEmbeddedPageUrl);
            }
            if ((this.itemDeleteUrl != null)) {
                @out.name("item_delete_url");
                @out.value(this.itemDeleteUrl);
            }
            if ((this.shareUrl != null)) {
                @out.name("share_url");
                @out.value(this.shareUrl);
            }
            if ((this.shareMessage != null)) {
                @out.name("share_message");
                @out.value(this.shareMessage);
            }
            if ((this.averageUserRating != null)) {
                @out.name("average_user_rating");
                @out.value(this.averageUserRating);
            }
            if ((this.userRatingUrl != null)) {
                @out.name("user_rating_url");
                @out.value(this.userRatingUrl);
            }
            // "items" is always written, even when the list is empty, because fromJson needs it to
            // build a list. The name is written as "name", never as "title". Sections are not
            // written because the constructor rebuilds them.
            @out.name("items");
            @out.beginArray();
            // The items are written in list order. On reading, fromJson fills in any missing
            // parent category URL from the list URL, so a round trip can add that value to links
            // that had none.
            global::java.util.Iterator it = this.items.iterator();
            while (it.hasNext()) {
                global::com.quadazo.apptoolkit.shared.content.Link link = ((global::com.quadazo.apptoolkit.shared.content.Link)(it.next()));
                link.writeJson(@out);
            }
            @out.endArray();
            @out.endObject();
        }
        
        // Binary serialization stores the fields, sections included, without running the
        // constructor.
        [global::IKVM.Attributes.HideFromJavaAttribute()]
        [global::System.Security.SecurityCritical()]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            global::ikvm.@internal.Serialization.writeObject(this, info);
        }
        
        [global::IKVM.Attributes.HideFromJavaAttribute()]
        protected LinkList(SerializationInfo info, StreamingContext context) {
            // Fills the fields from info. The private constructor's null check and grouping do not
            // run here, so the stored sections come back exactly as they were written.
            global::ikvm.@internal.Serialization.readObject(this, info);
        }
        
        // One run of consecutive items that share a section name, which may be null. The LinkList
        // constructor builds each Section from a fresh list of its own.
        [Serializable()]
        [global::IKVM.Attributes.ImplementsAttribute(new string[] { "java.io.Serializable" })]
        public sealed class Section : global::java.lang.Object, global::java.io.Serializable.__Interface, global::System.Runtime.Serialization.ISerializable
        {
            
            [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
            private string name;
            
            [global::IKVM.Attributes.ModifiersAttribute(global::IKVM.Attributes.Modifiers.Private | global::IKVM.Attributes.Modifiers.Final)]
            [global::IKVM.Attributes.SignatureAttribute("Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
            private global::java.util.ArrayList items;
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::IKVM.Attributes.SignatureAttribute("(Ljava/lang/String;Ljava/util/ArrayList<Lcom/quadazo/apptoolkit/shared/content/Lin" +
                "k;>;)V")]
            [global::IKVM.Attributes.LineNumberTableAttribute(new byte[] {
                    159,
                    172,
                    104,
                    103,
                    103})]
            internal Section(string name, global::java.util.ArrayList items) {
                this.name = name;
                // The list is stored as given and not copied. The constructor creates a fresh list
                // for each section, so no other code holds it.
                this.items = items;
            }
            
            // May be null for a run of unnamed links in a list where some other link does have a
            // name.
            public string getName() {
                return this.name;
            }
            
            [global::IKVM.Attributes.SignatureAttribute("()Ljava/util/List<Lcom/quadazo/apptoolkit/shared/content/Link;>;")]
            public global::java.util.List getItems() {
                return this.items;
            }
            
            [global::IKVM.Attributes.HideFromJavaAttribute()]
            [global::System.Security.SecurityCritical()]
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
                global::ikvm.@internal.Serialization.writeObject(this, info);
            }
            
            [global::IKVM.Attributes.HideFromJavaAttribute()]
            protected Section(SerializationInfo info, StreamingContext context) {
                // Restores the name and items from info without running the internal constructor.
                global::ikvm.@internal.Serialization.readObject(this, info);
            }
        }
    }
}
