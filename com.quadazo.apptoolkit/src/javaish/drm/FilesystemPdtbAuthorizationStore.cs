/*
 * Keeps one XML authorization document per content ID as a ".ao" file inside a single directory,
 * behind the PdtbAuthorizationStore operations. Every method maps a content ID to its file through
 * contentFile, which compares canonical paths and throws IOException when the file would land
 * outside the directory. add parses the XML first and takes the file name from the parsed content
 * ID, then writes the original text as UTF-8. get reads and parses, has probes by opening, and
 * remove deletes. Failures in get and add become RuntimeException, while has returns false and
 * remove returns quietly.
 */
using System;
using System.Runtime.CompilerServices;
using com.quadazo.apptoolkit.javaish.io;
using com.quadazo.apptoolkit.shared.drm;
using com.quadazo.apptoolkit.shared.xml;
using IKVM.Attributes;
using java.io;
using java.lang;

namespace com.quadazo.apptoolkit.javaish.drm
{
	public sealed class FilesystemPdtbAuthorizationStore : global::java.lang.Object, PdtbAuthorizationStore
	{
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private string mDirectoryPath;

		[LineNumberTable(new byte[]
		{
			159,
			167,
			104,
			103
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilesystemPdtbAuthorizationStore(string directoryPath)
		{
			this.mDirectoryPath = directoryPath;
		}

		[Throws(new string[] { "java.io.IOException" })]
		private File contentFile(string contentId)
		{
			// Example: directory "/data/auth" and ID "abc" give "/data/auth/abc.ao", while ID
			// "../x" gives "/data/auth/../x.ao", which canonicalizes to "/data/x.ao".
			File file = new File(this.mDirectoryPath, new StringBuilder().append(contentId).append(".ao").ToString());
			string basePath = new File(this.mDirectoryPath, "").getCanonicalPath();
			// The separator is appended so that a sibling such as "/data/auth2/y.ao" fails the
			// prefix test against "/data/auth".
			string prefix = basePath.EndsWith(File.separator, StringComparison.Ordinal) ? basePath : basePath + File.separator;
			// Both sides are canonical, so ".." segments are resolved before comparing, and
			// "/data/x.ao" from the example above is rejected here.
			if (!file.getCanonicalPath().StartsWith(prefix, StringComparison.Ordinal))
			{
				throw new IOException(new StringBuilder().append("Content ID outside directory: ").append(contentId).ToString());
			}
			return file;
		}

		[LineNumberTable(new byte[]
		{
			159,
			174,
			127,
			22,
			99,
			132,
			102,
			114,
			97
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool has(string contentId)
		{
			bool result;
			try
			{
				// An ID rejected by contentFile throws IOException here too, so it reads as
				// absent.
				FileInputStream fileInputStream = new FileInputStream(this.contentFile(contentId));
				fileInputStream.close();
				result = true;
			}
			catch (IOException)
			{
				return false;
			}
			return result;
		}

		[LineNumberTable(new byte[]
		{
			159,
			188,
			127,
			22,
			113,
			108,
			102,
			127,
			8,
			98,
			109,
			98
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PdtbAuthorization get(string contentId)
		{
			PdtbAuthorization result;
			FileInputStream fileInputStream = null;
			try
			{
				// An out-of-directory ID makes contentFile throw IOException, which is wrapped
				// below like any other read failure.
				fileInputStream = new FileInputStream(this.contentFile(contentId));
				InputStreamReader inputStreamReader = new InputStreamReader(new BufferedInputStream(fileInputStream), "UTF-8");
				PdtbAuthorization pdtbAuthorization = PdtbAuthorization.fromXml(new JavaishToSharedReaderAdapter(inputStreamReader));
				inputStreamReader.close();
				result = pdtbAuthorization;
			}
			catch (IOException e)
			{
				throw new RuntimeException(e);
			}
			catch (XmlPullParserException e2)
			{
				throw new RuntimeException(e2);
			}
			finally
			{
				if (fileInputStream != null)
				{
					fileInputStream.close();
				}
			}
			return result;
		}

		[LineNumberTable(new byte[]
		{
			11,
			103,
			108,
			127,
			27,
			108,
			103,
			102,
			127,
			11,
			98,
			109,
			98
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PdtbAuthorization @add(string xml)
		{
			PdtbAuthorization result;
			try
			{
				StringReader stringReader = new StringReader(xml);
				PdtbAuthorization pdtbAuthorization = PdtbAuthorization.fromXml(new JavaishToSharedReaderAdapter(stringReader));
				// The file name comes from the content ID inside the parsed XML, not from a caller
				// argument, and an existing file for that ID is overwritten.
				FileOutputStream fileOutputStream = new FileOutputStream(this.contentFile(pdtbAuthorization.getContentId()));
				OutputStreamWriter outputStreamWriter = new OutputStreamWriter(new BufferedOutputStream(fileOutputStream), "UTF-8");
				outputStreamWriter.write(xml);
				outputStreamWriter.close();
				result = pdtbAuthorization;
			}
			catch (IOException e)
			{
				throw new RuntimeException(e);
			}
			catch (XmlPullParserException e2)
			{
				throw new RuntimeException(e2);
			}
			return result;
		}

		[LineNumberTable(new byte[]
		{
			27,
			127,
			17
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void remove(string contentId)
		{
			File file;
			try
			{
				// An ID rejected by contentFile makes remove return without deleting anything, and
				// a failed delete below is ignored as well.
				file = this.contentFile(contentId);
			}
			catch (IOException)
			{
				return;
			}
			file.delete();
		}
	}
}
