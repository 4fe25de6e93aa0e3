/*
 * Holds two DataBlocks and a flag passed to the FlagValue base, and provides helpers for
 * length-prefixed byte segments. Deserialize starts at a table-supplied offset, reads two segments
 * one after the other through a shared position, and wraps each in a DataBlock. Any exception in a
 * member is passed with its local state to ExceptionReporter and then rethrown.
 */
using System;

namespace Licensing
{
	internal class EncryptedPackage : FlagValue
	{
		internal readonly DataBlock FirstBlock;

		internal readonly DataBlock SecondBlock;

		internal EncryptedPackage(bool flag, DataBlock first, DataBlock second)
			: base(flag)
		{
			FirstBlock = first;
			SecondBlock = second;
		}

		internal DataBlock First
		{
			get
			{
				try
				{
					return FirstBlock;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		internal DataBlock Second
		{
			get
			{
				try
				{
					return SecondBlock;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		/// <summary>
		/// Writes b's length as a 16-bit value from BitConverter (machine byte order) at o[s], then
		/// b's bytes after it. It returns the offset just past them so calls can be chained.
		/// Lengths above short.MaxValue wrap when cast.
		/// </summary>
		internal static int WriteLengthPrefixed(byte[] b, byte[] o, int s)
		{
			byte[] array = default(byte[]);
			try
			{
				array = new byte[ConstantTable.GetInt(28740)];
				array = BitConverter.GetBytes((short)b.Length);
				array.CopyTo(o, s);
				s += ConstantTable.GetInt(28744);
				b.CopyTo(o, s);
				s += b.Length;
				return s;
			}
			catch (Exception ex)
			{
				ExceptionReporter.ReportFailure(ex, b, o, s, array);
				throw;
			}
		}

		/// <summary>
		/// Reads a 16-bit length at b[p], copies that many following bytes into a new array, and
		/// advances p past both. This leaves p ready for the next segment. A negative length makes
		/// the allocation throw.
		/// </summary>
		internal static byte[] ReadLengthPrefixed(byte[] b, ref int p)
		{
			int num = default(int);
			byte[] array = default(byte[]);
			try
			{
				num = BitConverter.ToInt16(b, p);
				p = p + ConstantTable.GetInt(28748);
				array = new byte[num];
				Array.Copy(b, p, array, ConstantTable.GetInt(28752), num);
				p = p + num;
				return array;
			}
			catch (Exception ex)
			{
				ExceptionReporter.ReportFailure(ex, b, p, num, array);
				throw;
			}
		}

		internal static EncryptedPackage Deserialize(byte[] v)
		{
			int num = default(int);
			byte[] b = default(byte[]);
			byte[] s = default(byte[]);
			try
			{
				num = ConstantTable.GetInt(28756);
				// Both reads share num, so the second segment must immediately follow the first in
				// v.
				b = ReadLengthPrefixed(v, ref num);
				s = ReadLengthPrefixed(v, ref num);
				return new EncryptedPackage(ConstantTable.GetInt(28760) != 0, new DataBlock(ConstantTable.GetInt(28764), b), new DataBlock(ConstantTable.GetInt(28768), s));
			}
			catch (Exception ex)
			{
				ExceptionReporter.ReportFailure(ex, v, num, b, s);
				throw;
			}
		}
	}
}
