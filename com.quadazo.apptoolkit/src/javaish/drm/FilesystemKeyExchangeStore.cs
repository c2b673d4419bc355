/*
 * Stores a single key-exchange XML document at one fixed file path and exposes it through the
 * KeyExchangeStore operations. add parses the XML before writing, so text that fails to parse
 * never reaches disk, then writes the caller's raw string as UTF-8 and replaces any earlier file.
 * get reads the file back and parses it, exists probes by opening it, and remove deletes it. I/O
 * and XML parse failures in get and add reach the caller as an unchecked RuntimeException that
 * wraps the cause.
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
	public sealed class FilesystemKeyExchangeStore : global::java.lang.Object, KeyExchangeStore
	{
		[Modifiers(Modifiers.Private | Modifiers.Final)]
		private string mPath;

		[LineNumberTable(new byte[]
		{
			159,
			167,
			104,
			103
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FilesystemKeyExchangeStore(string path)
		{
			this.mPath = path;
		}

		[LineNumberTable(new byte[]
		{
			159,
			174,
			113,
			99,
			132,
			102,
			114,
			97
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool exists()
		{
			bool result;
			try
			{
				// Opening and at once closing the stream is the existence test, so any
				// IOException, including a missing or unreadable file, yields false.
				FileInputStream fileInputStream = new FileInputStream(this.mPath);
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
			113,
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
		public KeyExchange get()
		{
			KeyExchange result;
			FileInputStream fileInputStream = null;
			try
			{
				// The stream is assigned inside the try so the finally block only closes a stream
				// that was actually opened.
				fileInputStream = new FileInputStream(this.mPath);
				InputStreamReader inputStreamReader = new InputStreamReader(new BufferedInputStream(fileInputStream), "UTF-8");
				KeyExchange keyExchange = KeyExchange.fromXml(new JavaishToSharedReaderAdapter(inputStreamReader));
				inputStreamReader.close();
				result = keyExchange;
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
			113,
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
		public KeyExchange @add(string xml)
		{
			KeyExchange result;
			try
			{
				StringReader stringReader = new StringReader(xml);
				// Parsing comes before FileOutputStream is created, so malformed XML throws while
				// the existing file is still untouched.
				KeyExchange keyExchange = KeyExchange.fromXml(new JavaishToSharedReaderAdapter(stringReader));
				FileOutputStream fileOutputStream = new FileOutputStream(this.mPath);
				OutputStreamWriter outputStreamWriter = new OutputStreamWriter(new BufferedOutputStream(fileOutputStream), "UTF-8");
				// The caller's original text is written rather than a re-serialized object, so get
				// later parses exactly what was given here.
				outputStreamWriter.write(xml);
				outputStreamWriter.close();
				result = keyExchange;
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
			118
		})]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void remove()
		{
			// The boolean result of delete is ignored, so removing a file that does not exist does
			// nothing and reports nothing.
			new File(this.mPath).delete();
		}
	}
}
