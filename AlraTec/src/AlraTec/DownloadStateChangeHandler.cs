/*
 * Declares a callback type that receives a ContentDownload instance.
 */
using com.quadazo.apptoolkit.shared.content;

namespace AlraTec
{
	internal delegate void DownloadStateChangeHandler(ContentDownload download);
}
