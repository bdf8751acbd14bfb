using System.IO;
using System.Text;

namespace TraceTool
{
	/// <summary>
	/// Text writer that sends its output to the debug trace.
	/// </summary>
	internal class TTraceWriter:TextWriter
	{
		#region Internal Variables

		// the object used to perform character encoding.
		static private System.Text.UnicodeEncoding m_encoding;
		#endregion Internal Variables

		public TTraceWriter()
		{
		}

		/// <summary>
		/// Releases the object's resources.
		/// </summary>
		public override void Close()
		{
			// Close and Dispose() both end in Dispose(true), so closing twice goes through the
			// same path.
			Dispose(true);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Writes a string, followed by a line terminator, to the stream.
		/// </summary>
		/// <param name='value'>The string to write to the stream.</param>
		public override void WriteLine(string value)
		{
			// writes a string when method write is done
			TTrace.Debug.Send(value);
		}

		/// <summary>
		/// Ignores a line terminator.
		/// </summary>
		public override void WriteLine()
		{
		}

		/// <summary>
		/// Writes a character to the stream.
		/// </summary>
		/// <param name='value'>The character to write.</param>
		public override void Write(char value)
		{
            // Each character is sent as a trace message of its own, so text written character by
            // character gives one message per character.
            TTrace.Debug.Send(value.ToString());
		}

		/// <summary>
		/// Writes a string to the stream.
		/// </summary>
		/// <param name='value'>The string to write to the stream.</param>
		public override void Write(string value)
		{
            // A null string sends nothing.
            if (value != null)
                TTrace.Debug.Send(value);
		}

		/// <summary>
		/// Gets the <see cref='System.Text.Encoding'/> in which the output is written.
		/// </summary>
		/// <value>
		/// The Encoding in which the output is written.
		/// </value>
		public override Encoding Encoding
		{
			get
			{
				if(m_encoding == null)
				{
					// Created on first use and shared by all writers: little-endian UTF-16 with no
					// byte order mark.
					m_encoding = new System.Text.UnicodeEncoding(false, false);
				}
				return m_encoding;
			}
		}
	}
}
