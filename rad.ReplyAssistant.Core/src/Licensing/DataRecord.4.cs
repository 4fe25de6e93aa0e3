using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Licensing {
    sealed partial class DataRecord {
        #region Properties

        /// <summary>
        /// The getter returns the stored Checksum as Base64 text only when HasUserInfo holds,
        /// otherwise an empty string. The setter requires IsConfigured, decodes Base64 text into
        /// ChecksumBytes, and passes any failure to ExceptionReporter before rethrowing it.
        /// </summary>
        public string UserInfo {
            get {
                try {
                    TryValidate();
                    if (HasUserInfo)
                        return Convert.ToBase64String(Checksum);

                    return String.Empty;
                }
                catch (Exception ex) { ExceptionReporter.ReportDisposeFailure(ex, this); throw; }
            }
            set {
                byte[] userInfo=null;
                try {
                    if (!IsConfigured) // InvalidOperationException
                        throw new InvalidOperationException(StringTable.ReadString(109138));

                    // Null or empty input leaves the stored bytes untouched rather than clearing
                    // them.
                    if (value == null || value.Length == 0)
                        return;

                    // Malformed Base64 throws FormatException here, so ChecksumBytes is not
                    // assigned and the error is reported with the raw value.
                    userInfo=Convert.FromBase64String(value);
                    ChecksumBytes=userInfo;
                }
                catch (Exception ex) { ExceptionReporter.ReportEventException(ex, this, value, userInfo); throw; }
            }
        }

        public bool HasUserInfo {
            get {
                try {
                    TryValidate();
                    // Masks Flags with a table value, turns the equality test into 1 or 0, and
                    // compares that with a third table value to produce the result.
                    return (((int)Flags & ConstantTable.GetInt(21779)) == ConstantTable.GetInt(21783) ? 1 : 0) == ConstantTable.GetInt(21787);
                }
                catch (Exception ex) { ExceptionReporter.ReportDisposeFailure(ex, this); throw; }
            }
        }

        /// <summary>
        /// Reads and writes hashMachineName, which decides whether GetMachineIdBytes encodes the
        /// machine name bytes.
        /// </summary>
        public bool IsSave {
            get {
                try {
                    return hashMachineName;
                }
                catch (Exception ex) { ExceptionReporter.ReportDisposeFailure(ex, this); throw; }
            }

            set {
                try {
                    hashMachineName=value;
                }
                catch (Exception ex) { ExceptionReporter.ReportLoadException(ex, this, value); throw; }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Compares Checksum byte by byte against the current machine's bytes from
        /// GetMachineIdBytes, and returns early on a length mismatch or the first differing byte.
        /// The loop start and step come from the table.
        /// </summary>
        public bool VerifyMachine() {
            byte[] checkUserInfo=null;
            int i=0;
            Exception error=null;
            bool result=false;
            try {
                try {
                    checkUserInfo=GetMachineIdBytes();
                    if (Checksum.Length != checkUserInfo.Length) {
                        result=ConstantTable.GetInt(21791) != 0;
                        return result;
                    }
                    for (i=ConstantTable.GetInt(21795); i<Checksum.Length; i+=ConstantTable.GetInt(21803)) {
                        if (checkUserInfo[i] != Checksum[i]) {
                            result=ConstantTable.GetInt(21799) != 0;
                            return result;
                        }
                    }
                    result=ConstantTable.GetInt(21807) != 0;
                }
                catch (Exception inner) {
                    error=inner;
                    // An inner failure is stored in Errors under a table-derived status and
                    // becomes a result, so it does not escape this method.
                    Errors[(RecordStatus)ConstantTable.GetInt(21811)]=error;
                    result=ConstantTable.GetInt(21815) != 0;
                }
                return result;
            }
            catch (Exception ex) { ExceptionReporter.ReportSubscriptionFailure(ex, this, checkUserInfo, i, error, result); throw; }
        }

        /// <summary>
        /// Builds the machine identity as the UTF-8 bytes of the machine name, run through
        /// BlobHelper.Encode when hashMachineName is set. For example, "PC1" gives the bytes 0x50
        /// 0x43 0x31 before any encoding.
        /// </summary>
        public byte[] GetMachineIdBytes() {
            string marker=String.Empty;
            byte[] symbolHash=null;

            try {
                marker=String.Empty;
                
                try {
                    marker=Environment.MachineName;
                }
                catch {
                    // the machine name is not available; use an empty string and move on
                }

                // If the name could not be read, the marker stays empty and this yields a
                // zero-length array.
                symbolHash=Encoding.UTF8.GetBytes(marker);
                if (hashMachineName)
                    symbolHash=BlobHelper.Encode(symbolHash, (uint)ConstantTable.GetInt(21819));

                return symbolHash;
            }
            catch (Exception ex) { ExceptionReporter.ReportEventException(ex, this, marker, symbolHash); throw; }
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        public string GetMachineIdText() {
            string marker=String.Empty;
            byte[] symbolHash=null;

            try {
                marker=String.Empty;
                symbolHash=GetMachineIdBytes();
                if (ArrayChecks.IsNullOrEmpty(symbolHash))
                    return marker;

                marker=Convert.ToBase64String(symbolHash);
                return marker;
            }
            catch (Exception ex) { ExceptionReporter.ReportEventException(ex, this, marker, symbolHash); throw; }
        }

        internal bool IsBlocked() {
            try {
                // The result comes only from a table constant and ignores any state of this
                // record; IsRevoked works the same way with its own constant.
                return ConstantTable.GetInt(21823) != 0;
            }
            catch (Exception ex) { ExceptionReporter.ReportDisposeFailure(ex, this); throw; }
        }

        internal bool IsRevoked() {
            try {
                return ConstantTable.GetInt(21827) != 0;
            }
            catch (Exception ex) { ExceptionReporter.ReportDisposeFailure(ex, this); throw; }
        }

        #endregion
    }
}
