/*
 * Serializes a record into one byte array in two passes over the same fields. The first pass works
 * out the total size, and for each field that is present it sets a bit in Flags. Text and assembly
 * fields are also encoded up front in this pass. The second pass allocates the buffer, writes the
 * resulting flag word, and copies each present field in a fixed order. When a signature is needed,
 * the method calls itself on an adjusted flag set and signs that output with KeyBytes. On failure,
 * the locals are handed to ExceptionReporter before the exception is rethrown.
 */
using System;
using System.IO;
using System.Text;

namespace Licensing
{
    internal sealed partial class DataRecord
    {
        // Packs the record's fields into a single buffer; the flag word at the start says which fields follow
        internal byte[] BuildBlob()
        {
            // Helpers over constant ids: differs masks Flags and compares the result with a second
            // constant, raise ORs bits into Flags, lower ANDs Flags with a mask and so keeps only
            // the bits in it, and mark/marked set and test bits of Metadata.
            Func<int, int> k = ConstantTable.GetInt;
            Func<int, int, bool> differs = (maskId, valueId) => ((int)(uint)Flags & k(maskId)) != k(valueId);
            Action<int> raise = id => Flags = (FlagSet)(uint)((int)(uint)Flags | k(id));
            Action<int> lower = id => Flags = (FlagSet)(uint)((int)(uint)Flags & k(id));
            Action<int> mark = id => Metadata = (AssemblyRefComponents)((int)Metadata | k(id));
            Func<int, bool> marked = id => ((int)Metadata & k(id)) != 0;

            byte[] productCodeBytes = null;
            int length = 0;
            FlagSet savedFlags = default(FlagSet);
            byte[] innerBlob = null, productCodeText = null, productCodeLength = null, assemblyBlock = null;
            MemoryStream stream = null;
            BinaryWriter writer = null;
            byte[] token = null, digestBytes = null, digestText = null, digestLength = null;
            byte[] nameBytes = null, nameText = null, nameLength = null, buffer = null;
            int offset = 0;
            byte[] chunk = null;
            try
            {
                // Starting size before any optional field; each branch below adds the width of one
                // field and raises its bit, so Flags and length change together.
                length = k(23675);
                if (differs(23679, 23683))
                {
                    raise(23687);
                    length += k(23691);
                }
                if (differs(23695, 23699) && !differs(23703, 23707))
                {
                    // the signature is computed over the record as it looks without the signature itself
                    savedFlags = Flags;
                    // The adjusted Flags are what the recursive BuildBlob call sees, so the signed
                    // bytes describe the record in that adjusted form.
                    lower(23711);
                    lower(23715);
                    raise(23719);
                    // A non-null PayloadBytes is reused as is, so the record is signed again only
                    // after PayloadBytes has been cleared.
                    if (PayloadBytes == null)
                    {
                        innerBlob = BuildBlob();
                        PayloadBytes = BlobHelper.Sign(KeyBytes, innerBlob);
                    }
                    // Restores the caller's flags rather than keeping those left by the recursive
                    // call, then adds one more bit on top.
                    Flags = (FlagSet)(uint)((int)(uint)savedFlags | k(23723));
                    length += PayloadBytes.Length;
                }
                if (differs(23727, 23731))
                {
                    raise(23735);
                    length += k(23739);
                }
                if (differs(23743, 23747))
                {
                    raise(23751);
                    length += k(23755);
                }
                if (differs(23759, 23763))
                {
                    raise(23767);
                    // The checksum takes its own bytes plus a fixed amount for the short length
                    // prefix written in the second pass.
                    length += Checksum.Length + k(23771);
                }
                if (differs(23775, 23779))
                {
                    raise(23783);
                    // Becomes a ushort byte count followed by the UTF-8 text, so a value of "AB"
                    // gives 2 text bytes and a 2-byte prefix; the cast keeps the count modulo
                    // 65536, and a null ProductCode makes GetBytes throw into the catch below.
                    productCodeText = Encoding.UTF8.GetBytes(ProductCode);
                    productCodeLength = BitConverter.GetBytes((ushort)productCodeText.Length);
                    productCodeBytes = new byte[productCodeText.Length + k(23787)];
                    productCodeLength.CopyTo(productCodeBytes, k(23791));
                    productCodeText.CopyTo(productCodeBytes, k(23795));
                    length += productCodeBytes.Length;
                }
                if (differs(23799, 23803))
                {
                    raise(23807);
                    length += k(23811);
                }
                if (differs(23815, 23819))
                {
                    raise(23823);
                    length += k(23827);
                }
                if (differs(23831, 23835))
                {
                    raise(23839);
                    length += k(23843);
                }
                if (differs(23847, 23851))
                {
                    raise(23855);
                    length += k(23859);
                }
                if (differs(23863, 23867))
                {
                    raise(23871);
                    length += k(23875);
                }
                if (differs(23879, 23883))
                {
                    raise(23887);
                    length += k(23891);
                }
                if (differs(23895, 23899))
                {
                    raise(23903);
                    length += k(23907);
                }
                if (differs(23911, 23915))
                {
                    raise(23919);
                    length += k(23923);
                }

                assemblyBlock = null;
                if (differs(23927, 23931))
                {
                    raise(23935);
                    // Metadata is reset here and rebuilt from AssemblyInfo, so bits from an
                    // earlier call do not leak into the component byte.
                    Metadata = (AssemblyRefComponents)k(23939);
                    // With no AssemblyInfo, no component bits are marked and the block holds only
                    // the component byte.
                    if (AssemblyInfo != null)
                    {
                        if (!ArrayChecks.IsNullOrEmpty(AssemblyInfo.Name))
                        {
                            mark(23943);
                        }
                        // Each version part is marked only when it lies within the bounds from the
                        // constant table; parts outside them are left out of the block.
                        if (AssemblyInfo.Version.Major < k(23947) && AssemblyInfo.Version.Major >= k(23951))
                        {
                            mark(23955);
                        }
                        if (AssemblyInfo.Version.Minor < k(23959) && AssemblyInfo.Version.Minor >= k(23963))
                        {
                            mark(23967);
                        }
                        if (AssemblyInfo.Version.Build < k(23971) && AssemblyInfo.Version.Build >= k(23975))
                        {
                            mark(23979);
                        }
                        if (AssemblyInfo.Version.Revision < k(23983) && AssemblyInfo.Version.Revision >= k(23987))
                        {
                            mark(23991);
                        }
                        if (!ArrayChecks.IsNullOrEmpty((Array)AssemblyInfo.GetPublicKeyToken()))
                        {
                            mark(23995);
                        }
                    }
                    stream = new MemoryStream();
                    writer = new BinaryWriter(stream, Encoding.UTF8);
                    // The component byte leads the block, so a reader knows which of the following
                    // parts are present.
                    writer.Write((byte)(int)Metadata);
                    if (marked(23999))
                    {
                        // BinaryWriter writes a string with its length prefix before the UTF-8
                        // bytes, and each version part as a 4-byte int.
                        writer.Write(AssemblyInfo.Name);
                    }
                    if (marked(24003))
                    {
                        writer.Write(AssemblyInfo.Version.Major);
                    }
                    if (marked(24007))
                    {
                        writer.Write(AssemblyInfo.Version.Minor);
                    }
                    if (marked(24011))
                    {
                        writer.Write(AssemblyInfo.Version.Build);
                    }
                    if (marked(24015))
                    {
                        writer.Write(AssemblyInfo.Version.Revision);
                    }
                    if (marked(24019))
                    {
                        token = AssemblyInfo.GetPublicKeyToken();
                        // Guards against the token being null on this second read; the replacement
                        // is an all-zero array of the table's length.
                        if (token == null)
                        {
                            token = new byte[k(24023)];
                        }
                        // Write(byte[]) emits only the raw token bytes, with no length, so the
                        // reader depends on the token having a known size.
                        writer.Write(token);
                    }
                    // The block is copied out before Close, which also disposes the underlying
                    // MemoryStream.
                    assemblyBlock = stream.ToArray();
                    length += assemblyBlock.Length;
                    writer.Close();
                }

                digestBytes = null;
                if (differs(24027, 24031))
                {
                    raise(24035);
                    // Uses the same ushort-prefixed UTF-8 layout as the product code.
                    digestText = Encoding.UTF8.GetBytes(Digest);
                    digestLength = BitConverter.GetBytes((ushort)digestText.Length);
                    digestBytes = new byte[digestText.Length + k(24039)];
                    digestLength.CopyTo(digestBytes, k(24043));
                    digestText.CopyTo(digestBytes, k(24047));
                    length += digestBytes.Length;
                }
                if (differs(24051, 24055))
                {
                    raise(24059);
                    // The signature gets a one-byte length prefix in the second pass, so its
                    // length is stored as a byte.
                    length += Signature.Length + k(24063);
                }
                if (differs(24067, 24071))
                {
                    raise(24075);
                    length += k(24079);
                }

                nameBytes = null;
                if (differs(24083, 24087))
                {
                    raise(24091);
                    // Also encoded as a ushort prefix plus UTF-8 text.
                    nameText = Encoding.UTF8.GetBytes(ProductName);
                    nameLength = BitConverter.GetBytes((ushort)nameText.Length);
                    nameBytes = new byte[nameText.Length + k(24095)];
                    nameLength.CopyTo(nameBytes, k(24099));
                    nameText.CopyTo(nameBytes, k(24103));
                    length += nameBytes.Length;
                }
                if (differs(24107, 24111))
                {
                    raise(24115);
                    length += k(24119);
                }
                // A zero Session clears its bit instead of raising it, so a bit left from an
                // earlier call cannot claim a session byte that is never counted.
                if ((int)Session != 0)
                {
                    raise(24123);
                    length += k(24127);
                }
                else
                {
                    lower(24131);
                }
                if ((int)Configuration != 0)
                {
                    raise(24135);
                    length += k(24139);
                }
                else
                {
                    lower(24143);
                }
                // These two fields are signalled by bits of the Configuration value itself rather
                // than by Flags, and the same bits select them when writing.
                if (((int)Configuration & k(24147)) != 0)
                {
                    length += k(24151);
                }
                if (((int)Configuration & k(24155)) != 0)
                {
                    length += EncryptedPayload.Length + k(24159);
                }

                // The buffer is exactly the counted size, so a field written without being counted
                // overruns it and CopyTo throws.
                buffer = new byte[length];
                offset = k(24163);
                // Flags is written only after every raise and lower above, so the word matches the
                // fields that follow.
                chunk = BitConverter.GetBytes((uint)Flags);
                chunk.CopyTo(buffer, offset);
                offset += k(24167);
                if (differs(24171, 24175))
                {
                    chunk = BitConverter.GetBytes((int)Connection);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24179);
                }
                if (differs(24183, 24187))
                {
                    // ToFileTime gives an 8-byte UTC file time, and it throws for dates it cannot
                    // represent.
                    chunk = BitConverter.GetBytes(CreatedAt.ToFileTime());
                    chunk.CopyTo(buffer, offset);
                    offset += k(24191);
                }
                if (differs(24195, 24199))
                {
                    chunk = BitConverter.GetBytes(ExpiresAt.ToFileTime());
                    chunk.CopyTo(buffer, offset);
                    offset += k(24203);
                }
                if (differs(24207, 24211))
                {
                    // The length goes in as a 2-byte short ahead of the checksum bytes.
                    chunk = BitConverter.GetBytes((short)Checksum.Length);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24215);
                    Checksum.CopyTo(buffer, offset);
                    offset += Checksum.Length;
                }
                if (differs(24219, 24223))
                {
                    chunk = BitConverter.GetBytes(DelayValue);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24227);
                }
                if (differs(24231, 24235))
                {
                    chunk = BitConverter.GetBytes(MinCount);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24239);
                }
                if (differs(24243, 24247))
                {
                    chunk = BitConverter.GetBytes(Build);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24251);
                }
                if (differs(24255, 24259))
                {
                    chunk = BitConverter.GetBytes(Patch);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24263);
                }
                if (differs(24267, 24271))
                {
                    // Only the low byte of DepthCode is stored.
                    buffer[offset] = (byte)DepthCode;
                    offset += k(24275);
                }
                if (differs(24279, 24283))
                {
                    chunk = BitConverter.GetBytes(RankCode);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24287);
                }
                if (differs(24291, 24295))
                {
                    chunk = BitConverter.GetBytes(Limit);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24299);
                }
                if (differs(24303, 24307))
                {
                    chunk = BitConverter.GetBytes(LevelCode);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24311);
                }
                // Copies the array prepared in the first pass; the write uses a different flag
                // test, so it needs that array to have been built.
                if (differs(24315, 24319))
                {
                    productCodeBytes.CopyTo(buffer, offset);
                    offset += productCodeBytes.Length;
                }
                // The payload is written only when it exists and is longer than the table's
                // minimum.
                if (differs(24323, 24327) && PayloadBytes != null && PayloadBytes.Length > k(24331))
                {
                    PayloadBytes.CopyTo(buffer, offset);
                    offset += PayloadBytes.Length;
                }
                if (differs(24335, 24339))
                {
                    // Copies the assembly block exactly as built in the first pass, component byte
                    // first.
                    assemblyBlock.CopyTo(buffer, offset);
                    offset += assemblyBlock.Length;
                }
                if (differs(24343, 24347))
                {
                    digestBytes.CopyTo(buffer, offset);
                    offset += digestBytes.Length;
                }
                if (differs(24351, 24355))
                {
                    // The length is written as a single byte, so a signature of 300 bytes would be
                    // recorded as 44.
                    buffer[offset] = (byte)Signature.Length;
                    offset += k(24359);
                    Signature.CopyTo(buffer, offset);
                    offset += Signature.Length;
                }
                if (differs(24363, 24367))
                {
                    // Stores the grace period as its raw tick count, a long of 8 bytes.
                    chunk = BitConverter.GetBytes(GracePeriod.Ticks);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24371);
                }
                if (differs(24375, 24379))
                {
                    nameBytes.CopyTo(buffer, offset);
                    offset += nameBytes.Length;
                }
                if (differs(24383, 24387))
                {
                    chunk = BitConverter.GetBytes(Attempts);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24391);
                }
                if (differs(24395, 24399))
                {
                    // Session and Configuration are each stored in one byte, and any higher bits
                    // are dropped.
                    buffer[offset] = (byte)(int)Session;
                    offset += k(24403);
                }
                if (differs(24407, 24411))
                {
                    buffer[offset] = (byte)(int)Configuration;
                    offset += k(24415);
                }
                if (((int)Configuration & k(24419)) != 0)
                {
                    // The time of nextCheck is stored only when the matching Configuration bit is
                    // set.
                    chunk = BitConverter.GetBytes(nextCheck.ToFileTime());
                    chunk.CopyTo(buffer, offset);
                    offset += k(24423);
                }
                if (((int)Configuration & k(24427)) != 0)
                {
                    // Short length prefix ahead of the encrypted bytes, matching the layout of the
                    // checksum.
                    chunk = BitConverter.GetBytes((short)EncryptedPayload.Length);
                    chunk.CopyTo(buffer, offset);
                    offset += k(24431);
                    EncryptedPayload.CopyTo(buffer, offset);
                    offset += EncryptedPayload.Length;
                }
                return buffer;
            }
            catch (Exception ex)
            {
                // Collects this record and every local at its current value, including partial
                // buffers and the offset reached, so the report shows how far the build got;
                // changes already made to Flags and Metadata are not undone.
                object[] state = new object[k(24435)];
                state[k(24439)] = this;
                state[k(24443)] = productCodeBytes;
                state[k(24447)] = length;
                state[k(24451)] = savedFlags;
                state[k(24455)] = innerBlob;
                state[k(24459)] = productCodeText;
                state[k(24463)] = productCodeLength;
                state[k(24467)] = assemblyBlock;
                state[k(24471)] = stream;
                state[k(24475)] = writer;
                state[k(24479)] = token;
                state[k(24483)] = digestBytes;
                state[k(24487)] = digestText;
                state[k(24491)] = digestLength;
                state[k(24495)] = nameBytes;
                state[k(24499)] = nameText;
                state[k(24503)] = nameLength;
                state[k(24507)] = buffer;
                state[k(24511)] = offset;
                state[k(24515)] = chunk;
                ExceptionReporter.Report(ex, state);
                // A bare throw rethrows the original exception with its stack trace intact after
                // it has been reported.
                throw;
            }
        }
    }
}
