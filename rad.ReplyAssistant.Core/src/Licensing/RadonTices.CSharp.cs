/*
 * Checks an assembly file's strong-name signature through the runtime's COM hosting interfaces.
 * IsVersionAvailable gets a meta-host object from CLRCreateInstance and asks it for the runtime
 * named by a version string built from Environment.Version. It then gets the strong-name object
 * from that runtime and calls StrongNameSignatureVerificationEx on the given path. Each returned
 * pointer is wrapped and its raw reference released at once, and a finally releases the wrappers.
 * A failed HRESULT, a null pointer or an exception in the chain yields a ConstantTable default
 * instead of a verification result.
 */
using System;
using System.Runtime.InteropServices;

namespace Licensing { 
    internal sealed class RuntimeProbe {
        /// <summary>
        /// These are mutable statics, not readonly, because each is passed by ref to
        /// ClrCreateInstance, GetRuntime or GetInterface, which C# forbids for a static readonly
        /// field outside the static constructor.
        /// </summary>
        private static Guid strongNameClassId = new Guid("B79B0ACD-F5CD-409b-B5A5-A16244610B92"); //   CLRStrongName
        private static Guid strongNameInterfaceId = new Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D"); //   ICLRStrongName
        private static Guid metaHostClassId = new Guid("9280188D-0E8E-4867-B30C-7FA83884E8DE"); //   CLRMetaHost
        private static Guid metaHostInterfaceId = new Guid("D332DB9E-B9B3-4125-8207-A14884F53216"); //   ICLRMetaHost
        private static Guid runtimeInfoInterfaceId = new Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891"); //   ICLRRuntimeInfo
        [DllImport("mscoree.dll", EntryPoint = "CLRCreateInstance")]
        private static extern int ClrCreateInstance(ref Guid classId, ref Guid interfaceId, ref IntPtr instance);
        /// <summary>
        /// With InterfaceIsIUnknown, calls go by vtable slot in declaration order, so the members
        /// must keep this order. Only GetRuntime is called here; the other members only hold their
        /// slots.
        /// </summary>
        [ComImport]
        [Guid("D332DB9E-B9B3-4125-8207-A14884F53216")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRuntimeLocator {
            /// <summary>
            /// PreserveSig on every member returns the HRESULT as an int instead of throwing, so
            /// callers test it against 0.
            /// </summary>
            [PreserveSig]
            int GetRuntime([MarshalAs(UnmanagedType.LPWStr), In] string version, [In] ref Guid interfaceId, [Out] out IntPtr runtime);
            [PreserveSig]
            int GetVersionFromFile([MarshalAs(UnmanagedType.LPWStr), In] string filePath, [Out] System.Text.StringBuilder buffer, [In, Out] ref uint bufferLength);
            [PreserveSig]
            int EnumerateInstalledRuntimes();
            [PreserveSig]
            int EnumerateLoadedRuntimes();
            [PreserveSig]
            int RequestRuntimeLoadedNotification();
            [PreserveSig]
            int QueryLegacyV2RuntimeBinding();
            [PreserveSig]
            int ExitProcess();
        }
        /// <summary>
        /// GetInterface, the only member called, sits in the seventh slot, so the six members
        /// before it must stay in place.
        /// </summary>
        [ComImport]
        [Guid("BD39D1D2-BA2F-486a-89B0-B4B0CB466891")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRuntimeHostFactory {
            [PreserveSig]
            int GetVersionString();
            [PreserveSig]
            int GetRuntimeDirectory();
            [PreserveSig]
            int IsLoaded();
            [PreserveSig]
            int LoadErrorString();
            [PreserveSig]
            int LoadLibrary();
            [PreserveSig]
            int GetProcAddress();
            [PreserveSig]
            int GetInterface([In] ref Guid classId, [In] ref Guid interfaceId, [In, Out] ref IntPtr instance);
            [PreserveSig]
            int IsLoadable();
            [PreserveSig]
            int SetDefaultStartupFlags();
            [PreserveSig]
            int GetDefaultStartupFlags();
            [PreserveSig]
            int BindAsLegacyV2Runtime();
            [PreserveSig]
            int IsStarted();
        }
        /// <summary>
        /// StrongNameSignatureVerificationEx, the only member called, sits in the twenty-first
        /// slot, and the twenty members before it fix that position.
        /// </summary>
        [ComImport]
        [Guid("9FD93CCF-3280-4391-B3A9-96E1CDE77C8D")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPolicyChecker {
            [PreserveSig]
            int GetHashFromAssemblyFile();
            [PreserveSig]
            int GetHashFromAssemblyFileW();
            [PreserveSig]
            int GetHashFromBlob();
            [PreserveSig]
            int GetHashFromFile();
            [PreserveSig]
            int GetHashFromFileW();
            [PreserveSig]
            int GetHashFromHandle();
            [PreserveSig]
            int StrongNameCompressedSize();
            [PreserveSig]
            int StrongNameFreeBuffer();
            [PreserveSig]
            int StrongNameGetBlob();
            [PreserveSig]
            int StrongNameGetBlobFromImage();
            [PreserveSig]
            int StrongNameGetPublicKey();
            [PreserveSig]
            int StrongNameHashSize();
            [PreserveSig]
            int StrongNameKeyDelete();
            [PreserveSig]
            int StrongNameKeyGen();
            [PreserveSig]
            int StrongNameKeyGenEx();
            [PreserveSig]
            int StrongNameKeyInstall();
            [PreserveSig]
            int StrongNameSignatureGeneration();
            [PreserveSig]
            int StrongNameSignatureGenerationEx();
            [PreserveSig]
            int StrongNameSignatureSize();
            [PreserveSig]
            int StrongNameSignatureVerification();
            /// <summary>
            /// The path is marshaled as a BSTR, and wasVerified is passed in and read back, which
            /// is why the caller presets it.
            /// </summary>
            [PreserveSig]
            int StrongNameSignatureVerificationEx([MarshalAs(UnmanagedType.BStr)] string filePath, byte forceVerification, [In, Out] ref byte wasVerified);
            [PreserveSig]
            int StrongNameTokenFromAssembly();
            [PreserveSig]
            int StrongNameTokenFromAssemblyEx();
            [PreserveSig]
            int StrongNameTokenFromPublicKey();
            [PreserveSig]
            int StrongNameSignatureVerificationFromImage();
        }

        public RuntimeProbe()
        {
        }

        internal static bool IsVersionAvailable(string assemblyPath)
        {
            IRuntimeLocator metaHost = null;
            IRuntimeHostFactory runtimeInfo = null;
            IPolicyChecker strongName = null;
            IntPtr pointer = IntPtr.Zero;
            int result = 0;
            string version = null;
            byte wasVerified = 0;
            bool isVerified = false;
            try
            {
                try
                {
                    try
                    {
                        // Each pointer is reset to zero before the call that fills it, so the null
                        // check afterwards reflects only that call.
                        pointer = IntPtr.Zero;
                        result = ClrCreateInstance(ref metaHostClassId, ref metaHostInterfaceId, ref pointer);
                        if ((result == 0))
                        {
                            if ((pointer != IntPtr.Zero))
                            {
                                // GetObjectForIUnknown takes its own reference for the wrapper, so
                                // the raw reference is released here and the wrapper later in the
                                // finally. If the object lacks the declared interface, the as cast
                                // gives null, and the next call on it throws into the empty catch.
                                metaHost = Marshal.GetObjectForIUnknown(pointer) as IRuntimeLocator;
                                Marshal.Release(pointer);
                                version = Environment.Version.ToString();
                                // The name is a StringTable prefix plus a Substring of
                                // Environment.Version's text. It starts at a ConstantTable offset
                                // and takes the last index of a ConstantTable character as its
                                // length. If that character is missing, LastIndexOf gives -1,
                                // Substring throws, and the empty catch leads to the default
                                // result.
                                version = (StringTable.ReadString(121712) + version.Substring(ConstantTable.GetInt(30940), version.LastIndexOf((char)ConstantTable.GetInt(30944))));
                                pointer = IntPtr.Zero;
                                result = metaHost.GetRuntime(version, ref runtimeInfoInterfaceId, out pointer);
                                if (((result == 0)
                                            && (pointer != IntPtr.Zero)))
                                {
                                    runtimeInfo = Marshal.GetObjectForIUnknown(pointer) as IRuntimeHostFactory;
                                    Marshal.Release(pointer);
                                    pointer = IntPtr.Zero;
                                    result = runtimeInfo.GetInterface(ref strongNameClassId, ref strongNameInterfaceId, ref pointer);
                                    if ((result == 0))
                                    {
                                        if ((pointer != IntPtr.Zero))
                                        {
                                            strongName = Marshal.GetObjectForIUnknown(pointer) as IPolicyChecker;
                                            Marshal.Release(pointer);
                                            wasVerified = (byte)ConstantTable.GetInt(30948);
                                            result = strongName.StrongNameSignatureVerificationEx(assemblyPath, (byte)ConstantTable.GetInt(30952), ref wasVerified);
                                            // A failing HRESULT maps to one ConstantTable flag. On
                                            // success, whether wasVerified equals one
                                            // ConstantTable value is compared with another, so the
                                            // verified output only counts when the call itself
                                            // succeeded.
                                            isVerified = (result != 0
                                                ? ConstantTable.GetInt(30964) != 0
                                                : ((wasVerified == ConstantTable.GetInt(30956) ? 1 : 0) == ConstantTable.GetInt(30960)));
                                            // The finally still runs before this value is
                                            // returned, so the wrappers are released on the
                                            // success path too.
                                            return isVerified;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // Releases run in reverse order of acquisition and each field is nulled
                    // afterwards, so if a release throws, the outer catch reports only the
                    // wrappers still held.
                    if ((strongName != null))
                    {
                        Marshal.ReleaseComObject(strongName);
                        strongName = null;
                    }
                    if ((runtimeInfo != null))
                    {
                        Marshal.ReleaseComObject(runtimeInfo);
                        runtimeInfo = null;
                    }
                    if ((metaHost != null))
                    {
                        Marshal.ReleaseComObject(metaHost);
                        metaHost = null;
                    }
                }
                // Reached when an HRESULT is nonzero, a pointer is null or the inner block threw.
                return ConstantTable.GetInt(30968) != 0;
            }
            catch (Exception ex)
            {
                // Only exceptions from the finally or from the ConstantTable lookup above land
                // here, since the inner catch swallows everything else.
                ExceptionReporter.ReportProbeException(ex, assemblyPath, metaHost, runtimeInfo, strongName, pointer, result, version, wasVerified, isVerified);
                throw;
            }
        }
}
}
