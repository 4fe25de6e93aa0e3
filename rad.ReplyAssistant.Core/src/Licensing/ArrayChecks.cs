using System;
using System.Text;

namespace Licensing
{
	/// <summary>
	/// Small checks and conversions of the licence record.
	/// </summary>
	internal static class ArrayChecks
	{
		internal static bool IsNullOrEmpty(Array value)
		{
			return value == null || value.Length == 0;
		}

		internal static bool IsNullOrEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}

		// Hashed name; its callers use it as IsNullOrEmpty (no key, no validation key, no signature).
		internal static bool cce810483877c852856cf893b0499af5c(Array value)
		{
			return IsNullOrEmpty(value);
		}

		internal static bool cce810483877c852856cf893b0499af5c(string value)
		{
			return IsNullOrEmpty(value);
		}

		// Hashed name; stores the signature. Unlike ChecksumBytes, which keeps the caller's array,
		// the record keeps its own copy.
		internal static byte[] c278ddf0d4a036ddafa9e3f50f3dfd51c(byte[] value)
		{
			return value == null ? null : (byte[])value.Clone();
		}

		/// <summary>
		/// A key as typed or pasted: the white space and line breaks in it are dropped.
		/// </summary>
		internal static string NormalizeKey(string key)
		{
			if (key == null)
			{
				return null;
			}
			StringBuilder normalized = new StringBuilder(key.Length);
			foreach (char c in key)
			{
				if (!char.IsWhiteSpace(c))
				{
					normalized.Append(c);
				}
			}
			return normalized.ToString();
		}

		/// <summary>
		/// The address of a server method below the base address.
		/// </summary>
		internal static string BuildUrl(string address, string method)
		{
			return address.EndsWith("/") ? address + method : address + "/" + method;
		}

		/// <summary>
		/// name=value pairs joined by '&amp;', both escaped for a form post.
		/// </summary>
		internal static string buildQueryString(string[] names, string[] values)
		{
			StringBuilder query = new StringBuilder();
			for (int i = 0; names != null && i < names.Length; i++)
			{
				if (query.Length > 0)
				{
					query.Append('&');
				}
				query.Append(Uri.EscapeDataString(names[i]));
				query.Append('=');
				query.Append(Uri.EscapeDataString(values[i] ?? string.Empty));
			}
			return query.ToString();
		}
	}

	/// <summary>
	/// The licence code's cryptography. Its format and keys are not in the sources, and it would
	/// make or check licence codes, so those members refuse.
	/// </summary>
	internal static class BlobHelper
	{
		// Hashed name: checks the record's licence code with the validation key (DataRecord.Validate).
		internal static bool cff8403a3738d5eadf45044d7f0d0c363(DataRecord record, byte[] key)
		{
			throw HiddenRuntime.NotAvailable("licence code check");
		}

		/// <summary>
		/// The machine fingerprint (GetMachineIdBytes); its algorithm is not in the sources.
		/// </summary>
		internal static byte[] Encode(byte[] data, uint seed)
		{
			throw HiddenRuntime.NotAvailable("fingerprint encoding");
		}

		/// <summary>
		/// Writes a licence code (ReadEncryptedValue): never made here.
		/// </summary>
		internal static string Encode(byte[] data, byte[] payload)
		{
			throw HiddenRuntime.NotAvailable("licence code encoding");
		}

		internal static string EncodeAlternate(byte[] data, byte[] payload)
		{
			throw HiddenRuntime.NotAvailable("licence code encoding");
		}

		/// <summary>
		/// Signs a licence record (BuildBlob): never made here.
		/// </summary>
		internal static byte[] Sign(byte[] key, byte[] data)
		{
			throw HiddenRuntime.NotAvailable("licence signing");
		}

		internal static int GetLength(byte[] key)
		{
			return key == null ? 0 : key.Length;
		}
	}
}
