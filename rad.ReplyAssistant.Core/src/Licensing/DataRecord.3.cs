/*
 * Exposes a partial record's backing fields as guarded properties, and uses a FlagSet bit field
 * kept in step with several of the stored values. Each getter here first calls TryValidate, then
 * either returns a backing field or tests bits of Flags. Each setter first requires IsConfigured
 * and throws InvalidOperationException otherwise. It then stores the value and, in all but
 * CreationFileTime, sets or clears one Flags bit depending on that value. Getter failures go to
 * ExceptionReporter.ReportDisposeFailure, and setter failures go to ReportLoadException together
 * with the offending value, before being rethrown.
 */
using System;

namespace Licensing
{
	internal sealed partial class DataRecord
	{
		/// <summary>
		/// The getter masks Flags with one table constant and compares the result with a second. It
		/// turns that match into 1 or 0 and compares it with a third, so the third constant decides
		/// whether a match reads as true. The setter ORs in one mask to set the bit and ANDs with
		/// another to clear it. OptionTwo to OptionFour repeat this shape with their own constants.
		/// </summary>
		public bool OptionOne
		{
			get
			{
				try
				{
					TryValidate();
					return (((int)Flags & ConstantTable.GetInt(21547)) == ConstantTable.GetInt(21551) ? 1 : 0) == ConstantTable.GetInt(21555);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					// A bare throw rethrows the same exception with its original stack trace after
					// the report is made.
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						// The write is refused until IsConfigured is true, so neither the value
						// nor Flags changes.
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					if (value)
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21559));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21563));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool OptionTwo
		{
			get
			{
				try
				{
					TryValidate();
					return (((int)Flags & ConstantTable.GetInt(21567)) == ConstantTable.GetInt(21571) ? 1 : 0) == ConstantTable.GetInt(21575);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					if (value)
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21579));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21583));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool OptionThree
		{
			get
			{
				try
				{
					TryValidate();
					return (((int)Flags & ConstantTable.GetInt(21587)) == ConstantTable.GetInt(21591) ? 1 : 0) == ConstantTable.GetInt(21595);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					if (value)
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21599));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21603));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool OptionFour
		{
			get
			{
				try
				{
					TryValidate();
					return (((int)Flags & ConstantTable.GetInt(21607)) == ConstantTable.GetInt(21611) ? 1 : 0) == ConstantTable.GetInt(21615);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					if (value)
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21619));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21623));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		/// <param name="message"></param>
		internal bool Validate(ref string message)
		{
			try
			{
				// The checks run in order, LicenseKeyValue first and then Phone or KeyBytes. The
				// first one that ArrayChecks flags writes a StringTable message and returns a
				// table-derived result, without reaching BlobHelper.
				if (ArrayChecks.cce810483877c852856cf893b0499af5c(LicenseKeyValue))
				{
					message = StringTable.ReadString(109223);
					return ConstantTable.GetInt(21627) != 0;
				}
				if ((ArrayChecks.cce810483877c852856cf893b0499af5c(Phone) || ArrayChecks.cce810483877c852856cf893b0499af5c(KeyBytes)))
				{
					message = StringTable.ReadString(109519);
					return ConstantTable.GetInt(21631) != 0;
				}
				// Only when all three checks pass is the decision handed to BlobHelper with
				// KeyBytes. Message is not passed on, so the caller's string stays as it came in.
				return BlobHelper.cff8403a3738d5eadf45044d7f0d0c363(this, KeyBytes);
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportLoadException(e, this, message);
				throw;
			}
		}

		public void Dispose()
		{
			try
			{
				// The flag passed to Dispose(bool) comes from the table rather than a literal.
				// GC.SuppressFinalize runs only after that call returns.
				Dispose(ConstantTable.GetInt(21635) != 0);
				GC.SuppressFinalize(this);
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportDisposeFailure(e, this);
				throw;
			}
		}

		/// <param name="disposing"></param>
		protected void Dispose(bool disposing)
		{
			try
			{
				// Any exception from the cleanup calls is swallowed by the empty catch. A failing
				// step therefore skips the steps after it, yet Dispose still returns normally.
				try
				{
					// Cleanup runs only on the disposing path and only while ErrorKey differs from
					// a table constant. The six calls run in the written order.
					if (disposing && (int)ErrorKey != ConstantTable.GetInt(21639))
					{
						c7b458ec1f06bc5e458efc9794198d079(ConstantTable.GetInt(21643) != 0);
						c74a8be6fa449d138b89ea96031f919d8();
						c8eb6c7a53dee45cef2e1acb452e7c5a5();
						ca8410c77856c738342e8f1f587e7b73e();
						c85ef1d1de91660be1a31be4b0c31bdbb(ConstantTable.GetInt(21647) != 0);
						cf7296a1b9c2f16c3467ff2bb1ecdd315();
					}
				}
				catch
				{
				}
			}
			catch (Exception e)
			{
				ExceptionReporter.ReportLoadException(e, this, disposing);
				throw;
			}
		}

		internal byte[] SignatureData
		{
			get
			{
				try
				{
					TryValidate();
					return Signature;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					// An over-long signature is rejected with a plain Exception before anything is
					// stored, so Signature and Flags keep their old state.
					if (value != null && value.Length > ConstantTable.GetInt(21651))
					{
						throw new Exception(StringTable.ReadString(109731));
					}
					Signature = ArrayChecks.c278ddf0d4a036ddafa9e3f50f3dfd51c(value);
					// The bit follows the stored result of the ArrayChecks call rather than the
					// raw value passed in.
					if (!ArrayChecks.cce810483877c852856cf893b0499af5c(Signature))
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21655));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21659));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		internal bool HasSignature
		{
			get
			{
				try
				{
					TryValidate();
					// A null Signature skips the length test and yields the table-derived default.
					// Otherwise the answer is whether Length exceeds a table constant.
					if (Signature != null)
					{
						return Signature.Length > ConstantTable.GetInt(21663);
					}
					return ConstantTable.GetInt(21667) != 0;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public BitMask ConnectionMask
		{
			get
			{
				try
				{
					TryValidate();
					return Connection;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					Connection = value;
					// Any nonzero mask sets the bit and zero clears it, so assigning 0 both stores
					// zero and clears that bit.
					if (Connection != 0)
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21671));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21675));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool HasDefaultConnection
		{
			get
			{
				try
				{
					TryValidate();
					// Compares the raw Connection value with one table constant, then maps the 1/0
					// result through a second, in the same two-step pattern as the option getters.
					return ((int)Connection == ConstantTable.GetInt(21679) ? 1 : 0) == ConstantTable.GetInt(21683);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public DateTime CreationDate
		{
			get
			{
				try
				{
					TryValidate();
					return CreatedAt;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public long CreationFileTime
		{
			get
			{
				try
				{
					TryValidate();
					// DateTime.MinValue is special-cased because ToFileTime throws
					// ArgumentOutOfRangeException for times before the file-time epoch. The table
					// constant is returned instead.
					if (CreatedAt == DateTime.MinValue)
					{
						return ConstantTable.GetInt(21687);
					}
					return CreatedAt.ToFileTime();
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					// FromFileTime yields local time and throws ArgumentOutOfRangeException for
					// negative input, which is reported and rethrown with CreatedAt unchanged.
					// This setter leaves Flags alone.
					CreatedAt = DateTime.FromFileTime(value);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public DateTime ExpirationDate
		{
			get
			{
				try
				{
					TryValidate();
					return ExpiresAt;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					ExpiresAt = value;
					// Only DateTime.MaxValue takes the clearing branch. Any earlier value,
					// DateTime.MinValue included, sets the bit.
					if (ExpiresAt < DateTime.MaxValue)
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21691));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21695));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public TimeSpan GraceInterval
		{
			get
			{
				try
				{
					TryValidate();
					return GracePeriod;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					GracePeriod = value;
					// The branch order is inverted here: a Ticks count equal to the table constant
					// clears the bit, and any other span, negative ones included, sets it.
					if (GracePeriod.Ticks == ConstantTable.GetInt(21699))
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21703));
					}
					else
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21707));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool StateFlagOne
		{
			get
			{
				try
				{
					TryValidate();
					// Uses the same mask, compare and map test as the option getters, over its own
					// constants. This property has no setter.
					return (((int)Flags & ConstantTable.GetInt(21711)) == ConstantTable.GetInt(21715) ? 1 : 0) == ConstantTable.GetInt(21719);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public DateTime EffectiveDate
		{
			get
			{
				try
				{
					TryValidate();
					// When the masked Flags bits differ from the table constant, the date is read
					// from the c86bb6d76c4a3576f9acbba0d440a0497 member. Otherwise the fallback is
					// DateTime.MinValue, and that member is not touched.
					if (((int)Flags & ConstantTable.GetInt(21723)) != ConstantTable.GetInt(21727))
					{
						return c86bb6d76c4a3576f9acbba0d440a0497.EffectiveDate;
					}
					return DateTime.MinValue;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public bool StateFlagTwo
		{
			get
			{
				try
				{
					TryValidate();
					return (((int)Flags & ConstantTable.GetInt(21731)) == ConstantTable.GetInt(21735) ? 1 : 0) == ConstantTable.GetInt(21739);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public string ProductCodeValue
		{
			get
			{
				try
				{
					TryValidate();
					return ProductCode;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					// Null passes the length check and is stored. An over-long string throws
					// ArgumentException before ProductCode or Flags change.
					if (value != null && value.Length > ConstantTable.GetInt(21743))
					{
						throw new ArgumentException(StringTable.ReadString(109836));
					}
					ProductCode = value;
					// The bit depends on a second table constant, so a string can be accepted yet
					// still leave the bit cleared when its length does not exceed that constant.
					if (ProductCode != null && ProductCode.Length > ConstantTable.GetInt(21747))
					{
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21751));
					}
					else
					{
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21755));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}

		public bool StateFlagThree
		{
			get
			{
				try
				{
					TryValidate();
					return (((int)Flags & ConstantTable.GetInt(21759)) == ConstantTable.GetInt(21763) ? 1 : 0) == ConstantTable.GetInt(21767);
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
		}

		public byte[] ChecksumBytes
		{
			get
			{
				try
				{
					TryValidate();
					return Checksum;
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportDisposeFailure(e, this);
					throw;
				}
			}
			set
			{
				try
				{
					if (!IsConfigured)
					{
						throw new InvalidOperationException(StringTable.ReadString(109138));
					}
					// Null and empty arrays are both stored as null and clear the bit, so
					// ChecksumBytes reads back null for either.
					if (value == null || value.Length == 0)
					{
						Checksum = null;
						Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21771));
					}
					else
					{
						// The array reference is stored as given, so later changes the caller
						// makes to that array show through ChecksumBytes.
						Checksum = value;
						Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21775));
					}
				}
				catch (Exception e)
				{
					ExceptionReporter.ReportLoadException(e, this, value);
					throw;
				}
			}
		}
	}
}
