/*
 * Output stream that passes written bytes to a DataTransform and, at close, finishes the transform
 * and then the sink. OnStart runs once, before the first chunk reaches the transform or at close
 * if nothing was written. OnFinish runs after Transform.y() at close, and subclasses override both
 * hooks. Transform and Sink are null after construction and must be set before any write, flush or
 * close.
 */
using System;

namespace SqlFunctions
{
	internal class TransformStream : StreamWrapper2
	{
		protected internal DataTransform Transform = null;
		protected internal OutputSink2 Sink = null;
		protected internal bool HeaderWritten = false;
		/// <summary>
		/// The constructor overwrites this initializer's true, so a new instance starts open.
		/// </summary>
		internal bool IsClosed = true;

		public TransformStream ()
		{
			Sink = null;
			Transform = null;
			IsClosed = false;
		}

		internal void WriteToTransform (int value)
		{
			Transform.W (value);
		}

		protected internal virtual void OnStart ()
		{
		}

		protected internal virtual void OnFinish ()
		{
		}

		/// <summary>
		/// Only the low 8 bits are written: 0x1FF becomes the single byte 0xFF.
		/// </summary>
		public override void WriteInt (int value)
		{
			byte[] buffer = new byte[]{ 
				(byte)value
			};
			WriteChunk (buffer, 0, 1);
		}

		public override void WriteBytes (byte[] buffer)
		{
			WriteChunk (buffer, 0, buffer.Length);
		}

		public override void WriteChunk (byte[] buffer, int offset, int count)
		{
			bool check = IsClosed;
			if (check) {
				throw new System.IO.IOException ("Output stream was already closed.");
			}
			// For example, offset 2 with count 4 on a 5-byte buffer is rejected, since 2 + 4 = 6 >
			// 5.
			check = offset < 0 || offset + count > buffer.Length;
			if (check) {
				throw new Exception ("Array index out of bounds.");
			}
			check = ! HeaderWritten;
			if (check) {
				OnStart ();
				HeaderWritten = true;
			}
			Transform.I (buffer, offset, count);
		}

		public override void CloseStream ()
		{
			// A second close returns at once, so the transform and sink are finished only once.
			bool flag = this.IsClosed;
			if (flag) {
				return;
			}
			flag = ! this.HeaderWritten;
			// The start hook still runs for an empty stream, so OnStart always comes before
			// OnFinish.
			if (flag) {
				this.OnStart ();
			}
			this.Transform.y ();
			this.OnFinish ();
			this.Sink.Begin ();
			this.Sink.Finish ();
			this.IsClosed = true;
		}

		public override void Flush ()
		{
			bool closed = IsClosed;
			if (closed) {
				throw new System.IO.IOException ("Output stream was already closed.");
			}
			Transform.s ();
			Sink.Begin ();
		}

		protected internal void WriteTransformByte (int value)
		{
			Transform.f (value);
		}
	}
}
