/*
 * Pairs an RNGCryptoServiceProvider with a size. Both are checked once in the constructor, stored
 * in private fields that nothing else here assigns, and read back through properties that report
 * and rethrow any exception.
 */
using System;
using System.Security.Cryptography;

namespace Licensing
{
	internal class RandomSource2
	{
		private RNGCryptoServiceProvider provider;

		private int size;

		internal RandomSource2(RNGCryptoServiceProvider provider, int size)
		{
			if (provider == null)
			{
				throw new ArgumentNullException(StringTable.ReadString(115336));
			}
			// A size below the table minimum is rejected, so every constructed instance holds a
			// size at or above it.
			if (size < ConstantTable.GetInt(28736))
			{
				throw new ArgumentException(StringTable.ReadString(115349), StringTable.ReadString(115416));
			}
			this.provider = provider;
			this.size = size;
		}

		internal RNGCryptoServiceProvider Provider
		{
			get
			{
				try
				{
					return provider;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}

		internal int Size
		{
			get
			{
				try
				{
					return size;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
		}
	}
}
